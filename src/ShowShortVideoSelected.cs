using UnityEngine;
using UnityEngine.UI;
using PriveRia;

/// <summary>
/// 发布创客秀：已选的短视频（UIPublicShow 的 "ShowShortVideoSelected" 预制体）
/// 显示视频缩略图，点击全屏播放
/// </summary>
public class ShowShortVideoSelected : MonoBehaviour
{
    private RawImage image;
    private string videoPath;

    void Awake()
    {
        image = GameUtility.FindDeepChild<RawImage>(gameObject, "ShowShortVideoSelected_Image");
        UIEventListener.Get(gameObject).onClick = OnClick;
    }

    /// <summary>
    /// 显示本地视频的缩略图
    /// </summary>
    public void SetImage(string thumbPath, string videoPath)
    {
        this.videoPath = videoPath;
        StartCoroutine(HTTPClient.GetInstance().LoadTexture("file:///" + thumbPath, (Texture2D tex) =>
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
        preview.StartPreview(1, videoPath);
    }
}
