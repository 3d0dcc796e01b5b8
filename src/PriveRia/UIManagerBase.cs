using UnityEngine;

namespace PriveRia
{
    // 窗体管理基类
    public class UIManagerBase : MonoBehaviour
    {
        // 上一个打开的普通窗体
        public static WindowID lastWindowID;
    }
}
