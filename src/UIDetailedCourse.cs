/*
 * Shows one course's detail screen in landscape. It reads the current course id and type from
 * ClassRoomManager and wires the tab buttons. Once LoadCourseInfo returns the course record, it
 * fills in the title and introduction, picks the AR-mode visuals and plays the animation video.
 * Each tab click rebuilds a ChildVideoPalyer prefab under the video panel with an OSS video and
 * cover, falling back to a shared default video when the object is absent. Fullscreen callbacks
 * hide and restore the side panels, and a finished video or completed AR show posts a
 * task-complete message to the server.
 */
using UnityEngine;
using PriveRia;
using Assets.Scripts.UIModule;
using AliyunOss;
using UnityEngine.UI;
using RenderHeads.Media.AVProVideo;
using System.IO;

/// <summary>
/// Reads base-class state (tempCourseInfo, tempReturnWindowID) and calls base methods
/// LoadCourseInfo and ShowAR; tempCourseInfo is only meaningful after LoadCourse's callback has
/// run.
/// </summary>
public class UIDetailedCourse : UICourseShowARBase
{
    public GameObject Course_DesPanel;
    Text Course_SubTitleDes;
    Text Course_ARText;
    GameObject Course_ManuelTitl;
    GameObject Course_QiaoSiImage;
    GameObject Course_ShenBiImage;
    GameObject Course_H5GameImage;
    GameObject Course_ChuangkeShow;
    GameObject ManualTutorialsBtn;
    GameObject ARGameBtn;
    GameObject Course_BtnPanel;
    GameObject Object_CourseTitle;
    Text Text_CourseTitle;
    GameObject Object_VideoBg;
    GameObject Object_VideoPanel;
    GameObject Object_PrizePanel;
    GameObject animateBtnBgImage;
    GameObject reviewBtnBgImage;
    GameObject interactBtnBgImage;
    /// <summary>
    /// Holds the player from the most recent LoadVideo call, so ARShow can pause whatever video is
    /// on screen.
    /// </summary>
    ChildVideoPalyer videoPlayer;

    /// <summary>
    /// Copied from ClassRoomManager in Awake and used in every OSS path, the analytics event and
    /// the task-complete message.
    /// </summary>
    private int courseId;
    /// <summary>
    /// Set when the manual tutorial tab is opened and not cleared in this class; it decides whether
    /// fullscreen toggles the manual title or the description panel.
    /// </summary>
    private bool Course_ManuelTitleShow=false;
    void Awake()
    {        
        // The orientation and the manager's current window id are set first, so code reading
        // ClassRoomManager treats this window as current.
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        ClassRoomManager.GetInstance().CurrentWindowID = WindowID.WindowID_UIDetailedCourse;
        ClassRoomManager.GetInstance().CurrentScreenOrientation = ScreenOrientation.LandscapeLeft;

        courseId = ClassRoomManager.GetInstance().CurrCourseId;
        // Children are found by name anywhere below this object, so these names must match the
        // prefab hierarchy.
        Course_BtnPanel = GameUtility.FindDeepChild(this.gameObject, "UIDetailedCourse_BtnPanel").gameObject;
        Course_ARText = GameUtility.FindDeepChild<Text>(this.gameObject, "UIDetailedCourse_ARText");
        Course_SubTitleDes = GameUtility.FindDeepChild<Text>(this.gameObject, "UIDetailedCourse_SubTitleDes");
        Course_H5GameImage = GameUtility.FindDeepChild(this.gameObject, "UIDetailedCourse_H5GameImage").gameObject;
        Course_ChuangkeShow = GameUtility.FindDeepChild(this.gameObject, "UIDetailedCourse_ChuangkeShow").gameObject;
        Course_ShenBiImage = GameUtility.FindDeepChild(this.gameObject, "UIDetailedCourse_ShenBiImage").gameObject;
        Course_QiaoSiImage = GameUtility.FindDeepChild(this.gameObject, "UIDetailedCourse_QiaoSiImage").gameObject;
        Course_DesPanel = GameUtility.FindDeepChild(this.gameObject, "UIDetailedCourse_Des").gameObject;
        ManualTutorialsBtn = GameUtility.FindDeepChild(this.gameObject, "UIDetailedCourse_ManualTutorialsBtn").gameObject;
        ARGameBtn = GameUtility.FindDeepChild(this.gameObject, "UIDetailedCourse_InterActBtn").gameObject;
        Course_ManuelTitl = GameUtility.FindDeepChild(this.gameObject, "UIDetailedCourse_ManuelTitle").gameObject;
        Object_CourseTitle = GameUtility.FindDeepChild(this.gameObject, "UIDetailedCourse_TitleBg").gameObject;
        Text_CourseTitle = GameUtility.FindDeepChild<Text>(this.gameObject, "UIDetailedCourse_Title");
        Object_VideoBg = GameUtility.FindDeepChild(this.gameObject, "UIDetailedCourse_VideoBg").gameObject;
        Object_VideoPanel = GameUtility.FindDeepChild(this.gameObject, "UIDetailedCourse_VideoPanel").gameObject;
        Object_PrizePanel = GameUtility.FindDeepChild(this.gameObject, "UIDetailedCourse_PrizePanel").gameObject;
        animateBtnBgImage = GameUtility.FindDeepChild(this.gameObject, "AnimateBtnBgImage").gameObject;
        reviewBtnBgImage = GameUtility.FindDeepChild(this.gameObject, "ReviewBtnBgImage").gameObject;
        interactBtnBgImage = GameUtility.FindDeepChild(this.gameObject, "InterActBtnBgImage").gameObject;
        // All five buttons share OnClick, which tells them apart by the clicked object's name.
        BtnOnClick("UIDetailedCourse_BackBtn", OnClick);
        BtnOnClick("UIDetailedCourse_AnimateBtn", OnClick);
        BtnOnClick("UIDetailedCourse_ReViewBtn", OnClick);
        BtnOnClick("UIDetailedCourse_InterActBtn", OnClick);
        BtnOnClick("UIDetailedCourse_ManualTutorialsBtn", OnClick);
        // Course type 1 shows the manual-tutorial layout and guide in place of the AR button;
        // LoadCourse applies the same layout again when the course info arrives.
        if (ClassRoomManager.GetInstance().CurrCourseType == 1)
        {
            Course_ShenBiImage.SetActive(true);
            Course_QiaoSiImage.SetActive(false);

            ManualTutorialsBtn.SetActive(true);
            ARGameBtn.SetActive(false);

            GameUtility.FindDeepChild(this.gameObject, "ar_guide").gameObject.SetActive(false);
            GameUtility.FindDeepChild(this.gameObject, "manual_guide").gameObject.SetActive(true);
            //新手指引
            GuidelinesManager.Instance.ShowGuide(this, AppGuidePagesId.CourseChildrenDetails);
        }
        else
        {
            // For other course types only the AR guide is chosen here; which AR image appears
            // waits for the ARShowMode type read in LoadCourse.
            Course_ShenBiImage.SetActive(false);
            GameUtility.FindDeepChild(this.gameObject, "manual_guide").gameObject.SetActive(false);
            GameUtility.FindDeepChild(this.gameObject, "ar_guide").gameObject.SetActive(true);

            //新手指引
            GuidelinesManager.Instance.ShowGuide(this, AppGuidePagesId.CourseDetails);

        }
    }
    void Start()
    {
        // Start runs after Awake, so courseId and every UI reference are already set when the
        // request goes out.
        LoadCourse();
    }
    
   
    void Update()
    {
        ShowProgress();
    }

    public override void OnUIShow()
    {
        
    }
    /// <summary>
    /// Each tab plays the click sound, then loads its content, then lights only its own highlight
    /// image.
    /// </summary>
    void OnClick(GameObject go)
    {
        if (go.name == "UIDetailedCourse_BackBtn")
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIDetailedCourse);
            // Returning to the game map goes through the loading window with a 0.3 value and
            // landscape orientation; any other return window is shown directly.
            if (tempReturnWindowID == WindowID.WindowID_UIGameMap)
            {
                UILoading ui = UIManager.GetInstance().ShowWindow(WindowID.WindowID_UILoading) as UILoading;
                ui.ShowLoading(WindowID.WindowID_UIGameMap, 0.3f,ScreenOrientation.LandscapeLeft);
            }
            else
            {
                UIManager.GetInstance().ShowWindow(tempReturnWindowID);
            }

        }
        else if (go.name == "UIDetailedCourse_AnimateBtn")
        {

            PlayBgAudioByClick();
            LoadVideo(0);
            animateBtnBgImage.SetActive(true);
            reviewBtnBgImage.SetActive(false);
            interactBtnBgImage.SetActive(false);
        }
        else if (go.name == "UIDetailedCourse_ReViewBtn")
        {
            PlayBgAudioByClick();
            LoadVideo(1);
            animateBtnBgImage.SetActive(false);
            reviewBtnBgImage.SetActive(true);
            interactBtnBgImage.SetActive(false);
        }
        else if (go.name == "UIDetailedCourse_InterActBtn")
        {
            PlayBgAudioByClick();
            ARShow();
            animateBtnBgImage.SetActive(false);
            reviewBtnBgImage.SetActive(false);
            interactBtnBgImage.SetActive(true);
        }else if(go.name == "UIDetailedCourse_ManualTutorialsBtn")
        {
            PlayBgAudioByClick();
            // Tab 2 loads the tutorial video and swaps the description panel for the manual title,
            // so later fullscreen exits restore the title instead of the description.
            LoadVideo(2);
            animateBtnBgImage.SetActive(false);
            reviewBtnBgImage.SetActive(false);
            interactBtnBgImage.SetActive(true);
            Course_DesPanel.SetActive(false);
            Course_ManuelTitl.SetActive(true);
            Course_ManuelTitleShow = true;
        }        
        else if(go.name == "UIDetailedCourse_PlayBtn")
        {        
        }
    }

   
    /// <summary>
    /// Requests course info for courseId; the callback runs once tempCourseInfo is filled. Course
    /// type 1 takes priority over any AR type. Types 1, 2 and 0 set the AR image and label, and -1
    /// returns before any video loads. An unmatched type such as 3 changes no AR image but still
    /// loads the animation video.
    /// </summary>
    public void LoadCourse()
    {
        LoadCourseInfo(courseId, () =>
         {
             Text_CourseTitle.text = tempCourseInfo.Title;
             Course_SubTitleDes.text = tempCourseInfo.Introduce;
             ARShowMode objARShow = new ARShowMode();
             // ARShowMode arrives as a JSON string and is overwritten into a fresh object, so any
             // field missing from the JSON keeps its default value.
             JsonUtility.FromJsonOverwrite(tempCourseInfo.ARShowMode, objARShow);
             if (ClassRoomManager.GetInstance().CurrCourseType == 1)
             {
                 Course_ShenBiImage.SetActive(true);
                 Course_QiaoSiImage.SetActive(false);

                 ManualTutorialsBtn.SetActive(true);
                 ARGameBtn.SetActive(false);

                 GameUtility.FindDeepChild(this.gameObject, "ar_guide").gameObject.SetActive(false);
                 GameUtility.FindDeepChild(this.gameObject, "manual_guide").gameObject.SetActive(true);
                 //新手指引
                 GuidelinesManager.Instance.ShowGuide(this, AppGuidePagesId.CourseChildrenDetails);
             }
             else if (objARShow.Type == 1)
             {
                 Course_H5GameImage.SetActive(true);
                 Course_ARText.text = "开始游戏";
             }
             else if (objARShow.Type == 2)
             {
                 Course_ChuangkeShow.SetActive(true);
                 Course_ARText.text = "创客秀展示";
             }
             else if (objARShow.Type == 0)
             {
                 Course_QiaoSiImage.SetActive(true);
                 Course_ARText.text = "开始AR游戏";
                 Course_ShenBiImage.SetActive(false);

                 GameUtility.FindDeepChild(this.gameObject, "manual_guide").gameObject.SetActive(false);
                 GameUtility.FindDeepChild(this.gameObject, "ar_guide").gameObject.SetActive(true);
                 //新手指引
                 GuidelinesManager.Instance.ShowGuide(this, AppGuidePagesId.CourseDetails);
             }
             else if (string.IsNullOrEmpty(objARShow.Type + "") || objARShow.Type == -1)
             {
                 // Type -1 leaves the video panel empty and keeps the highlight images as they
                 // were.
                 return;
             }
             // The animation video is the default tab; only the other two highlights are switched
             // off, so the animate highlight keeps its prefab state.
             LoadVideo(0);
             reviewBtnBgImage.SetActive(false);
             interactBtnBgImage.SetActive(false);
         });
    }
    /// <summary>
    /// Builds a fresh player for videoType 0 (animation), 1 (review) or 2 (manual tutorial). Any
    /// other value keeps the video.mp4 path and sets no title or cover.
    /// </summary>
    private void LoadVideo(int videoType)
    {
        Transform parent = Object_VideoPanel.transform;
        // Players from an earlier tab are destroyed first; Unity defers Destroy to the end of the
        // frame, so childCount does not shrink while the loop runs.
        if (parent.childCount > 0)
        {
            for (var i = 0; i < parent.childCount; i++)
            {
                GameObject o = parent.GetChild(i).gameObject;
                if (o)
                {
                    GameObject.Destroy(o);
                }

            }
        }
        Vector3 startPos = new Vector3(0, 0);
        string PrefabsPath = UIResourceDefine.UIPrefabPath + "ChildVideoPalyer";
        GameObject obj = Resources.Load<GameObject>(PrefabsPath);
        GameObject VideoObject = GameObject.Instantiate(obj, Vector3.zero, Quaternion.identity);
        VideoObject.name = "ChildVideoPalyer_" + videoType;
        // The local variable is what the cover and finish callbacks capture, so a late download
        // still sets the cover of this particular player.
        ChildVideoPalyer videoPlayer = this.videoPlayer = VideoObject.GetComponent<ChildVideoPalyer>(); //封面回调写入本次创建的播放器
        // The panel's size and the origin are given to the player as its non-fullscreen layout.
        videoPlayer.originalSizeDelta = parent.GetComponent<RectTransform>().sizeDelta;
        videoPlayer.originalLocalPosition = startPos;
        if (videoPlayer)
        {
            // This is a relative OSS key, checked for existence before it is turned into a URL.
            var videoPath = string.Format("CourseResourcesFile/{0}/AR/video.mp4",courseId);
            if (videoType == 0)
            {
                videoPlayer._TopBG_Text.text = tempCourseInfo.Title + " 课程动画";
                // Cover downloads run as coroutines and can finish after the player is shown; a
                // null texture leaves the cover unchanged.
                StartCoroutine(AssetLoader.DownloadAsset(tempCourseInfo.TvThumb, (Texture2D texture) =>
                {
                    if (texture != null)
                    {
                        videoPlayer._coverRawImage.texture = texture;
                    }
                }, null, true, "course", "courseTV_"));
            }
            else if (videoType == 1)
            {
                videoPlayer._TopBG_Text.text = tempCourseInfo.Title + " 课程回顾";
                videoPath = string.Format("CourseResourcesFile/{0}/AR/video_award.mp4", courseId);
                StartCoroutine(AssetLoader.DownloadAsset(tempCourseInfo.TvThumb, (Texture2D texture) =>
                {
                    if (texture != null)
                    {
                        videoPlayer._coverRawImage.texture = texture;
                    }
                }, null, true, "course", "courseTV_"));
            }else if(videoType == 2)//手工教程
            {
                videoPlayer._TopBG_Text.text = tempCourseInfo.Title + " 手工教程";
                videoPath = string.Format("CourseResourcesFile/{0}/AR/video_tutorial.mp4", courseId);
                // Tutorial covers are named by course id, e.g. course 42 gives
                // AppTutorialVideoThumbs/42.png; the failure callback then tries default.png from
                // the same folder.
                string url1 = string.Format("{0}CourseResourcesFile/Images/AppTutorialVideoThumbs/{1}.png", HTTPClient.GetInstance().OssUrl, courseId);
                StartCoroutine(AssetLoader.DownloadAsset(url1, (Texture2D texture) =>
                {
                    if (texture != null)
                    {
                        videoPlayer._coverRawImage.texture = texture;
                    }
                }, () => {
                    //如果没有图，使用默认封面
                    string url2 = string.Format("{0}CourseResourcesFile/Images/AppTutorialVideoThumbs/default.png", HTTPClient.GetInstance().OssUrl);
                    StartCoroutine(AssetLoader.DownloadAsset(url2, (Texture2D texture) =>
                    {
                        if (texture != null)
                        {
                            videoPlayer._coverRawImage.texture = texture;
                        }
                    }, null, true, "tmp_images", "tutorial_video_"));
                }, true, "tmp_images", "tutorial_video_"));
            }
            // If the key is missing, the player gets the shared NoRelatedVideo.mp4 under the OSS
            // base URL; otherwise the key is joined to that base URL.
            bool isExist = AliyunOssClient.Instance().IsObjectExist(videoPath);
            if (!isExist)
            {
                videoPath = string.Format("{0}CourseResourcesFile/Default/NoRelatedVideo.mp4", HTTPClient.GetInstance().OssUrl, courseId);
            }
            else
            {
                videoPath = Path.Combine(HTTPClient.GetInstance().OssUrl, videoPath);
            }
            // The path is a full URL, so the location is AbsolutePathOrURL, and the playlist holds
            // just that one entry.
            videoPlayer._location = RenderHeads.Media.AVProVideo.MediaPlayer.FileLocation.AbsolutePathOrURL;
            videoPlayer._videoFiles = new string[1] { videoPath };
            RectTransform VideoBgRect = Object_VideoBg.GetComponent<RectTransform>();
            RectTransform VideoPanelRect = Object_VideoPanel.GetComponent<RectTransform>();
            // Entering fullscreen hides the side content and button panel; the end action restores
            // whichever of the manual title or description was showing.
            videoPlayer.VFullScreenStartAction = () =>
            {
                if (Course_ManuelTitleShow)
                {
                    Course_ManuelTitl.SetActive(false);
                }
                else
                {
                    Course_DesPanel.SetActive(false);
                } 
                Course_BtnPanel.SetActive(false);
            };
            videoPlayer.VFullScreenEndAction = () =>
            {
                if (Course_ManuelTitleShow)
                {
                    Course_ManuelTitl.SetActive(true);
                }
                else
                {
                    Course_DesPanel.SetActive(true);
                }
                Course_BtnPanel.SetActive(true); 
            };//全屏
            videoPlayer.VLoadAction = () =>
             {
                 // Each video load sends an analytics event tagged with the course id.
                 EventAnalyticsManager.Instance.TrackEvent(this, AppEventAnalyticsId.Course_Deatil_VideoPlay, courseId.ToString());
             };//加载
            videoPlayer.VFinishedAction = () =>
            {

                // videoType is captured by the lambda, so completion reports 0, 1 or 2 for the tab
                // that built this player.
                CourseTaskComplete(videoType, this);
            };
            // Parenting happens last, after the callbacks are set. The scale and position are then
            // reset to unit scale and the panel origin, because Instantiate placed the object in
            // world space.
            VideoObject.transform.SetParent(parent);
            VideoObject.transform.localScale = Vector3.one;
            VideoObject.transform.localPosition = startPos;
        }
    }

    /// <summary>
    /// 播放课程音效
    /// </summary>
    private void PlayBgAudioByClick()
    {
        var clickSound = string.Format("{0}CourseResourcesFile/Sound/Click.wav", HTTPClient.GetInstance().OssUrl);
        // Any current background audio is stopped first, so repeated clicks do not overlap.
        BgAudioManager.getInstance().StopPlayAudio();
        BgAudioManager.getInstance().PlayNetWorkFile(clickSound);
    }

    /// <summary>
    /// 通知服务器任务完成
    /// </summary>
    private void CourseTaskComplete(int completeType,MonoBehaviour behaviour)
    {
        // Sends InfantId (0 if the stored value does not convert), courseId and the type, with the
        // coroutine run on the passed behaviour. The reply is only logged when Message is OK. The
        // window with tempReturnWindowID is hidden right after the request starts, without waiting
        // for the reply.
        CourseTaskComplete message = new CourseTaskComplete();
        message.InfantId = GameUtility.ToInt(ConfigManager.GetInstance().obj.InfantId, 0);
        message.CourseId = courseId;
        message.CompleteType = completeType;
        behaviour.StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_CourseTaskComplete, message, (N) =>
        {
            string msg = (string)N["Message"];
            if (msg == "OK")
            {
                Debug.Log("CourseTaskComplete "+completeType);
            }
        }));
        UIManager.GetInstance().HideWindow(tempReturnWindowID);
    }

    /// <summary>
    /// 开启AR显示
    /// </summary>
    private void ARShow()
    {
        if (videoPlayer)
        {
            // The current video is paused first. The AR completion then reports type 2, the same
            // value the manual tutorial video sends.
            videoPlayer.OnPauseButton();
        }
        ShowAR(() => {
            CourseTaskComplete(2,this);
        });
    }

}
