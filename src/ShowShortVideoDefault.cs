/*
 * Clicking the cell asks the current Android activity, reached through
 * UnityPlayer.currentActivity, to run its shortvideoRecording method.
 */
using System;
using UnityEngine;
using PriveRia;

/// <summary>
/// 发布创客秀：添加短视频的占位格（UIPublicShow 的 "ShowShortVideoDefault" 预制体）
/// 点击让原生端录制短视频，录好的视频由原生回调 Plugins.callback_shortvideoRecording 回到 UIPublicShow
/// </summary>
public class ShowShortVideoDefault : MonoBehaviour
{
    void Awake()
    {
        UIEventListener.Get(gameObject).onClick = OnClick;
    }

    private void OnClick(GameObject go)
    {
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            // If there is no current activity, nothing happens.
            if (jo != null)
            {
                jo.Call("shortvideoRecording");
            }
        }
        catch (Exception e)
        {
            // Any failure of the Java call is only logged, and the click does nothing else.
            Debug.LogError(e);
        }
    }
}
