/*
 * Full-page video window. LoadVideo builds the video URL, cover and title for a course level (type
 * 0) or a course explanation (type 1) and hands them to LoadVideoInit. LoadVideoInit instantiates
 * a ChildVideoPalyer prefab under the "Content" child and wires the player's full-screen callbacks
 * to resize this page and switch screen orientation. Call SetRetrunWindow before the page is
 * hidden so that OnUIHide knows which window to show; otherwise it goes back to the AR window
 * without the main menu. The page can be hidden by the back button, a right swipe from the left
 * edge, or the player's full-screen back action, and in every case portrait orientation is
 * restored.
 */
using UnityEngine;
using UnityEngine.UI;
using RenderHeads.Media.AVProVideo;
using System;
using PriveRia;
using Assets.Scripts.UnityEventAnalytics;
using DG.Tweening;
public class UIVideoPlayPage : UIBaseWindow
{
    public GameObject UIVideoPlayPage_TopBG;
    public Text UIVideoPlayPage_TopBG_Text;
    /// <summary>
    /// When true, OnUIHide also shows the main menu window next to returnWindow.
    /// </summary>
    bool isShowMainMenuTab = false;
    private PriveRia.WindowID returnWindow = PriveRia.WindowID.WindowID_AR;//默认是返回到AR区

    public UIVideoPlayPage() : base(WindowChangeAnimation.Show)
	{
	}

	//----------------------IDE Interface-----------
	void Awake()
	{
	}

	// Use this for initialization
	void Start()
	{
		// OnClick is registered as the handler for the object named UIVideoPlayPage_BackButton.
		// OnClick matches the click by that same name.
		BtnOnClick("UIVideoPlayPage_BackButton", OnClick);
    }

    void OnClick(GameObject go)
    {
        if (go.name == "UIVideoPlayPage_BackButton")
        {
            //新打开的用返回的关闭
            OnUIHide();
        }
    }
    /// <summary>
    /// 加载视频
    /// </summary>
    /// <param name="type">0：视频播放页面，1：艺术字课程介绍</param>
    /// <param name="comtentId">内容id</param>
    public void LoadVideo(int type, string comtentId)
    {
        // For a type other than 0 or 1, all three strings stay empty and action stays null.
        // LoadVideoInit is still called with these values.
        string VideoUrl = string.Empty;
        string VideoThumb = string.Empty;
        string VideoTitle = string.Empty;
        Action action = null;
        if (type == 0)//视频播放页面
        {
            // Both paths start from the OssUrl base and use contentId as the file name. For
            // example, contentId "3" gives .../CourseLevelFile/video/3.mp4 and
            // .../videoCover/3.png.
            VideoUrl = string.Format("{0}CourseResourcesFile/CourseLevelFile/video/{1}.mp4", PriveRia.HTTPClient.GetInstance().OssUrl, comtentId);
            VideoThumb = string.Format("{0}CourseResourcesFile/CourseLevelFile/videoCover/{1}.png", PriveRia.HTTPClient.GetInstance().OssUrl, comtentId);
            VideoTitle = PriveRia.GameUtility.NumberToChinese(comtentId) + "级课程简介";
            // The action does not run here. It is handed to the player as VLoadAction.
            action = () =>
            {
                EventAnalyticsManager.Instance.TrackEvent(this, AppEventAnalyticsId.Course_Level_VideoPlay, comtentId + "");
            };
        }
        else if (type == 1)//艺术字课程介绍
        {
            VideoUrl = string.Format("{0}CourseResourcesFile/{1}/AR/video_explain.mp4", PriveRia.HTTPClient.GetInstance().OssUrl, comtentId);
            // The name has no slash, so LoadVideoInit loads this cover with Resources.Load instead
            // of fetching it.
            VideoThumb = "familySuggestion_Image";
            VideoTitle = "课程讲解";
            action = () => {
                EventAnalyticsManager.Instance.TrackEvent(this, AppEventAnalyticsId.Course_Deatil_Explain_VideoPlay, comtentId + "");
            };
        }

        // Calls from LoadVideo always auto-play full screen in landscape, because
        // FullScreenPortrait is false.
        LoadVideoInit(VideoTitle, VideoUrl, VideoThumb, true, action, false);
    }
    public void  LoadVideoInit(string VideoTitle, string VideoFileName, string ThumbFileName, bool AutoFullScreenPlay,  Action VLoadAction, bool FullScreenPortrait)
    {
        // The new player is parented under this child. The child's RectTransform is resized when
        // full screen starts and ends.
        Transform videoWapper = PriveRia.GameUtility.FindDeepChild(gameObject, "Content");
        string path = PriveRia.UIResourceDefine.UIPrefabPath + "ChildVideoPalyer";
        GameObject tempGo = (GameObject)Resources.Load(path);
        GameObject go = Instantiate(tempGo, Vector3.zero, Quaternion.identity);

        ChildVideoPalyer videoPlayer = go.GetComponent<ChildVideoPalyer>();
        if (videoPlayer)
        {
            if (ThumbFileName.StartsWith("http"))
            {
                // The texture arrives later through the coroutine callback, so the cover stays
                // empty until loading finishes.
                StartCoroutine(PriveRia.HTTPClient.GetInstance().LoadTextureAction(ThumbFileName, (tex) =>
                {
                    videoPlayer._coverRawImage.texture = tex;
                }));
            }
            else if (ThumbFileName.IndexOf("/") == -1)
            {
                videoPlayer._coverRawImage.texture = Resources.Load(ThumbFileName) as Texture2D;
            }
            else
            {
                ThumbFileName = "file:///" + ThumbFileName;
                StartCoroutine(PriveRia.HTTPClient.GetInstance().LoadTextureAction(ThumbFileName, (tex) =>
                {
                    videoPlayer._coverRawImage.texture = tex;
                }));
            }
            videoPlayer.VLoadAction = VLoadAction;

            RectTransform this_RectTransform = this.GetComponent<RectTransform>();
            // size starts as the logic resolution and is swapped so its longer side matches the
            // chosen orientation. For example, 1080x1920 with FullScreenPortrait false becomes
            // 1920x1080.
            Vector2 size = new Vector2(PriveRia.GameUtility.LogicWidth, PriveRia.GameUtility.LogicHeight);
            if (FullScreenPortrait)
            {
                if (size.x > size.y)
                {
                    size = new Vector2(size.y, size.x);
                }
            }
            else
            {
                // In landscape mode the orientation switches to landscape at load time, not when
                // full screen starts.
                Screen.orientation = ScreenOrientation.LandscapeLeft;
                if (size.x < size.y)
                {
                    size = new Vector2(size.y, size.x);
                }
            }

            videoPlayer.VFullScreenStartAction = () =>
            {
                UIVideoPlayPage_TopBG.SetActive(false);
                videoWapper.GetComponent<RectTransform>().sizeDelta = size;
                this_RectTransform.sizeDelta = size;
            };

            // On exit in landscape mode, size is swapped back and portrait is restored, so
            // 1920x1080 becomes 1080x1920. Portrait mode keeps the size it entered with.
            videoPlayer.VFullScreenEndAction = () =>
            {
                Vector2 vsize;
                if (FullScreenPortrait)
                {
                    vsize = size;
                }
                else
                {
                    Screen.orientation = ScreenOrientation.Portrait;
                    vsize = new Vector2(size.y, size.x);
                }
                UIVideoPlayPage_TopBG.SetActive(true);
                videoWapper.GetComponent<RectTransform>().sizeDelta = vsize;
                this_RectTransform.sizeDelta = vsize;
            };
            videoPlayer.VFullScreenBackAction = () =>
            {
                OnUIHide();
            };

            videoPlayer.FullScreenPortrait = FullScreenPortrait;
            #region 添加 传入地址的逻辑
            // The video file is given as an absolute path or URL, so VideoFileName is used exactly
            // as passed.
            videoPlayer._location = MediaPlayer.FileLocation.AbsolutePathOrURL;
            #endregion
            videoPlayer._videoFiles = new string[] { VideoFileName};
            videoPlayer.originalLocalPosition = new Vector3(0, 0f);
            // This is the fixed layout for the non-full-screen player: placed at the origin with a
            // 1080x600 size.
            videoPlayer.originalSizeDelta = new Vector2(1080, 600f);

            go.transform.SetParent(videoWapper);
            // Scale and position are reset after parenting so the prefab sits at the origin of
            // Content at scale one.
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = new Vector3(0, 0f);

            UIVideoPlayPage_TopBG_Text.text = VideoTitle;

            if (AutoFullScreenPlay)
            {
                videoPlayer.SetFullScreenPlay(VideoTitle);
                // Opening the video is delayed 0.5 seconds, so it runs after SetFullScreenPlay.
                StartCoroutine(PriveRia.GameUtility.DelayToInvokeDo(() =>
                {
                    videoPlayer.OnOpenVideoFile();
                }, 0.5f));
            }
        }
    }


    




    /// <summary>
    /// Sets where OnUIHide goes next. It must be called before the page is hidden to have an
    /// effect.
    /// </summary>
    public void SetRetrunWindow(PriveRia.WindowID _returnWindow, bool _isShowMainMenuTab)
    {
        returnWindow = _returnWindow;
        isShowMainMenuTab = _isShowMainMenuTab;
    }

    #region FingerGestures
    void OnSwipe(SwipeGesture gesture)
    {
        Debug.Log("SwipeGesture gesture detected at " + gesture.Position + ". It was sent by " + gesture.Recognizer.name);
        Vector2 move = gesture.Move;
        float vel = gesture.Velocity;
        FingerGestures.SwipeDirection direct = gesture.Direction;
        Debug.Log("OnSwipe,move=" + move.ToString()
            + ",velocity=" + vel
            + ",direction=" + direct.ToString());
        if (direct == FingerGestures.SwipeDirection.Right)
        {

            // Only swipes that start at x of 50 or less close the page. For example, a start at
            // x=30 closes it and a start at x=200 does not.
            if (gesture.StartPosition.x <= 50)
            {
                OnUIHide();
            }
        }
    }

    #endregion

    public override void OnUIShow()
    {
    }
    public override void OnUIHide()
    {
        // Portrait is restored before the windows change, which undoes the landscape switch made
        // in LoadVideoInit.
        if (Screen.orientation != ScreenOrientation.Portrait)
        {
            Screen.orientation = ScreenOrientation.Portrait;
        }

        PriveRia.UIManager.GetInstance().HideWindow(PriveRia.WindowID.WindowID_UIVideoPlayPage);
        PriveRia.UIManager.GetInstance().ShowWindow(this.returnWindow);
        if (this.isShowMainMenuTab == true)
        {
            PriveRia.UIManager.GetInstance().ShowWindow(PriveRia.WindowID.WindowID_UIMainMenu);
        }
    }
}
