/// <summary>
/// 发布创客秀：已选的短视频（UIPublicShow 的 "ShowShortVideoSelected" 预制体）
/// 显示视频缩略图，点击全屏播放
/// </summary>
public class ShowShortVideoSelected : ShowPhotoSelected
{
    /// <summary>
    /// 显示本地视频的缩略图
    /// </summary>
    public void SetImage(string thumbPath, string videoPath)
    {
        Show(thumbPath, 1, videoPath);
    }
}
