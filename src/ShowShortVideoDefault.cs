using UnityEngine;

/// <summary>
/// 发布创客秀：添加短视频的占位格（UIPublicShow 的 "ShowShortVideoDefault" 预制体）
/// 录好的视频由原生回调 Plugins.callback_shortvideoRecording 回到 UIPublicShow
/// </summary>
public class ShowShortVideoDefault : MonoBehaviour
{
}
