/*
 * Cell for a chosen photo in the publish page. Awake finds the cell's RawImage and hooks up the
 * click. Show records what to preview and loads the local image into the cell. A click opens
 * UIFullPreview with the recorded kind and path.
 */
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
    // 全屏预览的类型（0 照片，1 视频）和文件
    private int previewKind;
    private string previewPath;

    // 图片子物体名以类名开头（ShowPhotoSelected_Image、ShowShortVideoSelected_Image）
    void Awake()
    {
        image = GameUtility.FindDeepChild<RawImage>(gameObject, GetType().Name + "_Image");
        UIEventListener.Get(gameObject).onClick = OnClick;
    }

    /// <summary>
    /// 显示本地照片
    /// </summary>
    public void SetImage(string path)
    {
        // For a photo, the thumbnail and the previewed file are the same path, with kind 0.
        Show(path, 0, path);
    }

    // 显示本地图片，点击时全屏预览 kind 类型的 path
    protected void Show(string imagePath, int kind, string path)
    {
        previewKind = kind;
        previewPath = path;
        // The local path is turned into a file URL. If the texture comes back null, the previous
        // image stays.
        StartCoroutine(HTTPClient.GetInstance().LoadTexture("file:///" + imagePath, (Texture2D tex) =>
        {
            if (tex != null)
            {
                image.texture = tex;
            }
        }));
    }

    private void OnClick(GameObject go)
    {
        // Before any Show call, previewKind is 0 and previewPath is null, and those values are
        // what get passed here.
        UIFullPreview preview = (UIFullPreview)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIFullPreview);
        preview.StartPreview(previewKind, previewPath);
    }
}
