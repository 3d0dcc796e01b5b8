/*
 * Wraps an AVPro MediaPlayer in a small player UI whose buttons are found by child name in Awake.
 * State lives in three flags: isOpened (a video was opened), showCover and isFullScreen. Each
 * action updates them and calls RefreshView, which derives every button, the cover, the title bar
 * and the time label from those flags and from the player's playing state. Player events hide the
 * cover when playback starts and, at the end, leave full screen and invoke VFinishedAction. Full
 * screen resizes this RectTransform, and exiting restores the saved size and position.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PriveRia;
using RenderHeads.Media.AVProVideo;

/// <summary>
/// 视频播放器（预制体 UIPrefab/ChildVideoPalyer，基于 AVPro 的 MediaPlayer）
/// 调用方设置视频地址、封面和回调后，由播放按钮或 OnOpenVideoFile 开始播放；支持暂停、全屏和全屏返回
/// </summary>
public class ChildVideoPalyer : MonoBehaviour
{
    public MediaPlayer _mediaPlayer;
    // 视频地址类型与地址列表（播放第一个）
    public MediaPlayer.FileLocation _location = MediaPlayer.FileLocation.AbsolutePathOrURL;
    /// <summary>
    /// Only element 0 is played; OnOpenVideoFile refuses a null or empty array, or one whose first
    /// entry is null or empty.
    /// </summary>
    public string[] _videoFiles;
    // 封面：播放前和播放结束后显示
    public RawImage _coverRawImage;
    // 全屏时顶部栏的标题
    public Text _TopBG_Text;

    // 退出全屏时恢复的大小和位置
    [HideInInspector]
    public Vector2 originalSizeDelta;
    [HideInInspector]
    public Vector3 originalLocalPosition;
    // 全屏时竖屏显示（默认横屏）
    [HideInInspector]
    public bool FullScreenPortrait;

    // 视频开始播放（加载完成）
    public Action VLoadAction;
    // 播放结束
    public Action VFinishedAction;
    // 进入全屏
    public Action VFullScreenStartAction;
    // 退出全屏
    public Action VFullScreenEndAction;
    // 全屏时点返回（不设置时退出全屏）
    public Action VFullScreenBackAction;

    private GameObject playBtn;
    private GameObject pauseBtn;
    private GameObject fullScreenBtn;
    private GameObject exitFullScreenBtn;
    private GameObject backBtn;
    private Text timeText;

    private bool isOpened;
    private bool isFullScreen;
    /// <summary>
    /// Starts true so the cover shows before anything is played.
    /// </summary>
    private bool showCover = true;

    void Awake()
    {
        playBtn = BindButton("ChildVideoPalyer_PlayBtn", OnPlayButton);
        pauseBtn = BindButton("ChildVideoPalyer_PauseBtn", OnPauseButton);
        fullScreenBtn = BindButton("ChildVideoPalyer_FullScreenBtn", EnterFullScreen);
        exitFullScreenBtn = BindButton("ChildVideoPalyer_ExitFullScreenBtn", ExitFullScreen);
        backBtn = BindButton("ChildVideoPalyer_BackBtn", OnBackButton);
        timeText = GameUtility.FindDeepChild<Text>(gameObject, "ChildVideoPalyer_TimeText");

        _mediaPlayer.Events.AddListener(OnMediaPlayerEvent);
        // This first refresh runs before any video is opened, so only the play and full-screen
        // buttons and the cover are visible.
        RefreshView();
    }

    void Start()
    {
        // 调用方在创建后设置原始大小和位置；没设置时用摆放好的大小和位置
        RectTransform rect = GetComponent<RectTransform>();
        // A zero size means the caller set nothing, so the layout's own size and position are
        // captured, e.g. a player placed at 640 by 360 returns to that size after full screen.
        if (originalSizeDelta.x == 0f && originalSizeDelta.y == 0f)
        {
            originalSizeDelta = rect.sizeDelta;
            originalLocalPosition = rect.localPosition;
        }
        else if (!isFullScreen)
        {
            rect.sizeDelta = originalSizeDelta;
        }
    }

    void Update()
    {
        if (isOpened)
        {
            // Refreshed every frame while a video is open, e.g. "01:05 / 03:20".
            timeText.text = FormatTime(_mediaPlayer.Control.GetCurrentTimeMs()) + " / " + FormatTime(_mediaPlayer.Info.GetDurationMs());
        }
    }

    private GameObject BindButton(string childName, Action onClick)
    {
        Transform child = GameUtility.FindDeepChild(gameObject, childName);
        child.GetComponent<Button>().onClick.AddListener(() => onClick());
        return child.gameObject;
    }

    #region 播放
    /// <summary>
    /// 打开并自动播放 _videoFiles 的第一个视频
    /// </summary>
    public void OnOpenVideoFile()
    {
        if (_videoFiles == null || _videoFiles.Length == 0 || string.IsNullOrEmpty(_videoFiles[0]))
        {
            Debug.LogError("ChildVideoPalyer: 没有要播放的视频");
            return;
        }
        // isOpened takes the result of the open call, so after a failed open the time label stays
        // hidden and the play button tries opening again.
        isOpened = _mediaPlayer.OpenVideoFromFile(_location, _videoFiles[0], true);
        // The cover stays up until the player reports Started.
        showCover = true;
        RefreshView();
    }

    private void OnPlayButton()
    {
        if (!isOpened)
        {
            OnOpenVideoFile();
            return;
        }
        if (_mediaPlayer.Control.IsFinished())
        {
            // 播放完了从头再播
            _mediaPlayer.Control.Rewind();
        }
        _mediaPlayer.Play();
        showCover = false;
        RefreshView();
    }

    /// <summary>
    /// 暂停
    /// </summary>
    public void OnPauseButton()
    {
        if (isOpened)
        {
            _mediaPlayer.Pause();
        }
        RefreshView();
    }

    private void OnMediaPlayerEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode errorCode)
    {
        switch (et)
        {
            case MediaPlayerEvent.EventType.Started:
                showCover = false;
                RefreshView();
                if (VLoadAction != null)
                {
                    VLoadAction();
                }
                break;
            case MediaPlayerEvent.EventType.FinishedPlaying:
                showCover = true;
                // When the player is in full screen, reaching the end also leaves it, so
                // VFullScreenEndAction fires before VFinishedAction.
                ExitFullScreen();
                RefreshView();
                if (VFinishedAction != null)
                {
                    VFinishedAction();
                }
                break;
        }
    }
    #endregion

    #region 全屏
    /// <summary>
    /// 以全屏播放，顶部栏显示标题
    /// </summary>
    public void SetFullScreenPlay(string title)
    {
        _TopBG_Text.text = title;
        EnterFullScreen();
    }

    private void EnterFullScreen()
    {
        // The early return stops a second call from overwriting the full-screen state or firing
        // VFullScreenStartAction twice.
        if (isFullScreen)
        {
            return;
        }
        isFullScreen = true;
        RectTransform rect = GetComponent<RectTransform>();
        // Landscape swaps GameUtility's logic width and height, e.g. with 720 and 1280 portrait
        // gives 720 by 1280 and landscape gives 1280 by 720.
        rect.sizeDelta = FullScreenPortrait
            ? new Vector2(GameUtility.LogicWidth, GameUtility.LogicHeight)
            : new Vector2(GameUtility.LogicHeight, GameUtility.LogicWidth);
        rect.localPosition = Vector3.zero;
        if (VFullScreenStartAction != null)
        {
            VFullScreenStartAction();
        }
        RefreshView();
    }

    private void ExitFullScreen()
    {
        if (!isFullScreen)
        {
            return;
        }
        isFullScreen = false;
        RectTransform rect = GetComponent<RectTransform>();
        rect.sizeDelta = originalSizeDelta;
        rect.localPosition = originalLocalPosition;
        if (VFullScreenEndAction != null)
        {
            VFullScreenEndAction();
        }
        RefreshView();
    }

    // 全屏顶部栏的返回
    private void OnBackButton()
    {
        if (VFullScreenBackAction != null)
        {
            // With a back handler set, the video is paused and full screen is left as it is, so
            // leaving it is up to that handler.
            OnPauseButton();
            VFullScreenBackAction();
        }
        else
        {
            ExitFullScreen();
        }
    }
    #endregion

    // 按播放和全屏状态显示按钮、封面和顶部栏
    private void RefreshView()
    {
        // The isOpened check short-circuits, so the player's Control is asked about playing only
        // once a video is open.
        bool playing = isOpened && _mediaPlayer.Control.IsPlaying();
        playBtn.SetActive(!playing);
        pauseBtn.SetActive(playing);
        _coverRawImage.gameObject.SetActive(showCover);
        fullScreenBtn.SetActive(!isFullScreen);
        exitFullScreenBtn.SetActive(isFullScreen);
        backBtn.SetActive(isFullScreen);
        _TopBG_Text.gameObject.SetActive(isFullScreen);
        timeText.gameObject.SetActive(isOpened);
    }

    private static string FormatTime(float ms)
    {
        // Truncates to whole seconds, then splits them into minutes and seconds, e.g. 125900 ms
        // gives 125 s, shown as 02:05.
        int seconds = (int)(ms / 1000f);
        return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
    }
}
