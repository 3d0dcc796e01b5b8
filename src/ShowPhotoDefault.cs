using UnityEngine;
using PriveRia;

/// <summary>
/// 发布创客秀：添加照片的占位格（UIPublicShow 的 "ShowPhotoDefault" 预制体）
/// 点击打开选择照片（相册或拍照），选好后由 Plugins.messgae 回到 UIPublicShow
/// </summary>
public class ShowPhotoDefault : MonoBehaviour
{
    void Awake()
    {
        UIEventListener.Get(gameObject).onClick = OnClick;
    }

    private void OnClick(GameObject go)
    {
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIPhoto);
    }
}
