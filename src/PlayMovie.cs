using UnityEngine;
using PriveRia;
using RenderHeads.Media.AVProVideo;

/// <summary>
/// AR 视频面板（预制体 UIPrefab/PlayMovie）：循环播放课程下载到本地的 AR 视频
/// </summary>
public class PlayMovie : MonoBehaviour
{
    public MediaPlayer mediaPlayer;

    void Start()
    {
        // 由 UICourseShowARBase 下载到 persistentDataPath/AR/{ARName}.mp4
        string path = Application.persistentDataPath + "/AR/" + ClassRoomManager.GetInstance().CurrCourse.ARName + ".mp4";
        mediaPlayer.m_Loop = true;
        mediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, path, true);
    }
}
