using UnityEngine;

namespace PriveRia
{
    // 按钮点击回调
    public delegate void BtnHandler(GameObject go);
}
