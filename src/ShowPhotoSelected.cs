using UnityEngine;
using UnityEngine.UI;
using PriveRia;

/// <summary>
/// 发布创客秀：已选的照片（UIPublicShow 的 "ShowPhotoSelected" 预制体）
/// 点击全屏预览
/// </summary>
public class ShowPhotoSelected : MonoBehaviour
{
    private RawImage image;
    private string localPath;

    void Awake()
    {
        image = GameUtility.FindDeepChild<RawImage>(gameObject, "ShowPhotoSelected_Image");
        UIEventListener.Get(gameObject).onClick = OnClick;
    }

    /// <summary>
    /// 显示本地照片
    /// </summary>
    public void SetImage(string path)
    {
        localPath = path;
        StartCoroutine(HTTPClient.GetInstance().LoadTexture("file:///" + path, (Texture2D tex) =>
        {
            if (tex != null)
            {
                image.texture = tex;
            }
        }));
    }

    private void OnClick(GameObject go)
    {
        UIFullPreview preview = (UIFullPreview)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIFullPreview);
        preview.StartPreview(0, localPath);
    }
}
