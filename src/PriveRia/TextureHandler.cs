using UnityEngine;

namespace PriveRia
{
    // 图片下载回调
    public delegate void TextureHandler(Texture2D tex);
}
