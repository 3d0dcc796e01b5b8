/*
 * Drives a course detail window: when shown it requests the current course's content over HTTP,
 * and the reply handler fills the title, introduction and advice texts, builds the resource URLs,
 * rebuilds the embedded video player and decides which AR buttons to show. The AR download chain
 * runs as coroutines in a fixed order: image target jpg, then asset bundle, then AR mp4. Each
 * stage is skipped when its file already exists under persistentDataPath/AR, and each stage starts
 * the next. Update reads the live WWW fields to draw a progress bar while those downloads run.
 * Every button click goes by GameObject name through one OnClick handler, and hiding restores
 * portrait orientation and the AR and main menu windows.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using PriveRia;
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using Assets.Scripts.UIModule;





/// <summary>
/// Window built on UIBaseWindow; every widget reference is resolved by child name in Awake, so
/// those lookups depend on the child names in the prefab.
/// </summary>
public class UIARCreat : UIBaseWindow
{
    [HideInInspector]
    public GlobalControl glb_Control;
    /// <summary>
    /// Set from the reply's IsHasVideoExplain flag; true moves the advice text down and reveals the
    /// parents video button and the suggestion overlays.
    /// </summary>
    private bool isShowMovie = false;
    private bool isShowText1 = false;
    private bool isShowText2 = false;
    private Text objText1;
    private Text objText2;
    private GameObject objBtn1;
    private GameObject objBtn2;
    /// <summary>
    /// Local positions of the two section buttons captured in Awake: index 0 for UIARCreat_ClaBtn
    /// and index 1 for UIARCreat_ProBtn.
    /// </summary>
    private Vector3[] btnOldPos;
    private GameObject objImg1;
    private GameObject objImg2;
    private RawImage imgTV;
    private Text uiTitle;
    /// <summary>
    /// Set by LoadTVThumb to tell RectTexture whether the loaded thumbnail came from the network
    /// and must be cached to disk.
    /// </summary>
    private bool saveFile = false;
    /// <summary>
    /// Read from ClassRoomManager in Awake and overwritten by LoadCourse; also keys the cached
    /// thumbnail file name and the OSS video URL.
    /// </summary>
    private int courseId;
    public Scrollbar[] title_ScollBar;
    public RawImage uiARCreateImage;
    public ScrollRect classIntroduce;
    public ScrollRect parentSuggest;
    private GameObject UIARCreat_FamilySuggestionBtn;
    private RawImage SuggestionShodaw;
    private RawImage SuggestionShodawBottom;
    private GameObject scanBtn;
    private GameObject showBtn;
    private GameObject downBtn;
    private GameObject showGameBtn;
    private Text downText;
    public GameObject scrollView;
    private Text topTitel;
    /// <summary>
    /// These URLs are built in RectPostMsg from the course code and Id, and stay null until a
    /// course reply with Message OK arrives.
    /// </summary>
    private string ImageTargetUrl;
    private string ARResUrl;
    private string JsonPath;
    private string movieStr;
    
    /// <summary>
    /// Live requests read by Update for progress; setting either back to null ends the progress
    /// display for that stage.
    /// </summary>
    private WWW wwwARRes;
    private WWW moviewww;

    /// <summary>
    /// When true, RectPostMsg points every resource URL at StreamingAssets instead of the remote
    /// resource host; it starts false and nothing here changes it.
    /// </summary>
    private bool downLoadTest = false;
    public Slider progressBar;
    /// <summary>
    /// Update shows progress only while at least one of these flags is false; the download
    /// coroutines set them true when a stage ends or fails.
    /// </summary>
    private bool isProgressBar = false;
    private bool isMovieProgressBar = false;
    private Text movieText;
    private float time = 0;
    


    /// <summary>
    /// True once the AR mp4 is known to exist locally, either checked by the show button or after a
    /// successful download; a failed movie download resets it to false.
    /// </summary>
    public bool canInitPlane = false;
    /// <summary>
    /// True once GetMovieData.Jsoncontent holds the movie JSON, whether it came from memory, the
    /// local mp4.json cache or a download.
    /// </summary>
    public bool isGetJson;

    private string Url_movie;
    private string Url_save;

    /// <summary>
    /// Target file for the course video played by UIARCreat_PlayCourseVideo; OnUIHide clears it.
    /// </summary>
    FileInfo file;
    GameObject vLoading;
    GameObject playbtn;
    private CourseInfo courseInfo = new CourseInfo();
    private ARShowMode arShowMode = new ARShowMode();
    /// <summary>
    /// -1 before any request, 0 while downmovie is downloading, 1 once the clip is on disk and may
    /// be played.
    /// </summary>
    private int videoclipdownloadStatus = -1;
    /// <summary>
    /// Resolves widgets by child name and wires each listed button to OnClick. progressBar may be
    /// assigned in the inspector; otherwise it is looked up by name.
    /// </summary>
    void Awake()
    {
        glb_Control = GameObject.Find("UIManager").GetComponent<GlobalControl>();
        scanBtn = BtnOnClick("UIARCreat_ScanBtn", OnClick);
        showBtn = BtnOnClick("UIARCreat_ShowBtn", OnClick);
        downBtn = BtnOnClick("UIARCreat_CkxBtn", OnClick);
        showGameBtn = BtnOnClick("UIARCreat_ShowGameBtn", OnClick);
        UIARCreat_FamilySuggestionBtn = BtnOnClick("UIARCreat_FamilySuggestionBtn", OnClick);
        BtnOnClick("UIARCreat_ParentsVideo", OnClick);
        BtnOnClick("UIARCreat_TipBtn", OnClick);
        BtnOnClick("ARCreateBackButton", OnClick);       
        BtnOnClick("UIARCreat_ClaBtn", OnClick);        
        BtnOnClick("UIARCreat_ProBtn", OnClick);
        BtnOnClick("UIARCreat_PlayCourseVideo", OnClick);
        BtnOnClick("UIARCreat_SelectBtn", OnClick);
        SuggestionShodaw = GameUtility.FindDeepChild<RawImage>(this.gameObject, "SuggestionShodaw");
        SuggestionShodawBottom = GameUtility.FindDeepChild<RawImage>(this.gameObject, "SuggestionShodawBottom");        
        topTitel = GameUtility.FindDeepChild<Text>(this.gameObject, "UIARCreat_TopBG_Text");
        downText = GameUtility.FindDeepChild<Text>(this.gameObject, "UIARCreat_DownText");
        
        objText1 = GameUtility.FindDeepChild<Text>(this.gameObject, "UIARCreat_Text1");
        objText2 = GameUtility.FindDeepChild<Text>(this.gameObject, "UIARCreat_Text2");
        objBtn1 = GameUtility.FindDeepChild(this.gameObject, "UIARCreat_ClaBtn").gameObject;
        objBtn2 = GameUtility.FindDeepChild(this.gameObject, "UIARCreat_ProBtn").gameObject;
        // Record the original positions of the two section buttons before anything moves them.
        btnOldPos = new Vector3[2];
        btnOldPos[0] = objBtn1.transform.localPosition;
        btnOldPos[1] = objBtn2.transform.localPosition;
        objImg1 = GameUtility.FindDeepChild(this.gameObject, "UIARCreat_ClaBtn_Image").gameObject;
        objImg2 = GameUtility.FindDeepChild(this.gameObject, "UIARCreat_ProBtn_Image").gameObject;
        imgTV = GameUtility.FindDeepChild<RawImage>(this.gameObject, "UIARCreat_Image");
        uiTitle = GameUtility.FindDeepChild<Text>(this.gameObject, "UIARCreat_TopBG_Text");
        scrollView = GameUtility.FindDeepChild(this.gameObject, "UIARCreat_ScrollView").gameObject;
        // Size the scroll view to the logical width and to the height GameUtility computes for it.
        scrollView.GetComponent<RectTransform>().sizeDelta = new Vector2(GameUtility.LogicWidth, GameUtility.GetScrollViewHeight());
        vLoading = GameUtility.FindDeepChild(this.gameObject, "vLoadingImg").gameObject;
        vLoading.SetActive(false);
        playbtn = GameUtility.FindDeepChild(this.gameObject, "UIARCreat_PlayCourseVideo").gameObject;
        // The course video play button starts hidden; Playermov shows it again after playback
        // starts.
        playbtn.SetActive(false);
        if (progressBar == null)
        {
            progressBar = GameUtility.FindDeepChild<Slider>(this.gameObject, "UIProgressBar");
        }
        progressBar.gameObject.SetActive(false);
        progressBar.value = 0;
        // OnUIShow loads whichever course id is held here.
        courseId = ClassRoomManager.GetInstance().CurrCourseId;
    }

    //ShowEvent
    public override void OnUIShow()
    {
        // Resets the window to a neutral state before the course loads: default cover image, both
        // text sections visible, and every AR action button and the progress UI hidden. The
        // buttons come back only through CheckRes or the download chain once the asynchronous
        // course reply arrives.
        string texName = "defaultCourse";
        uiARCreateImage.texture = Resources.Load<Texture>(texName);

        InitScrollBar();
        objText1.transform.parent.parent.parent.gameObject.SetActive(true);
        objText2.transform.parent.parent.parent.gameObject.SetActive(true);

        downBtn.SetActive(false);
        showGameBtn.SetActive(false);
        scanBtn.SetActive(false);
        showBtn.SetActive(false);
        downText.gameObject.SetActive(false);
        progressBar.gameObject.SetActive(false);
        progressBar.value = 0;
         

        // Asynchronous: the UI is filled in later by RectPostMsg.
        LoadCourse(courseId);
    }


    /// <summary>
    /// Single click handler for every button wired in Awake, branching on the clicked object's
    /// name; the checks are independent ifs, but each name matches one branch at most.
    /// </summary>
    private void OnClick(GameObject go)
    {
        if (go.name == "UIARCreat_TipBtn")
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_ARCreat);
        }
        // Switches to the AR screen and camera. canInitPlane is set here only if the AR mp4 is
        // already cached, and the movie JSON is fetched only while GetMovieData.Jsoncontent is
        // still empty.
        if (go.name == "UIARCreat_ShowBtn")
        {          
            UIManager.GetInstance().HideAllShownWindow();
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIScreen);
            GameUtility.OpenARCamera(true);

            string path = Application.persistentDataPath + "/AR/" + courseInfo.ARName + ".mp4";

            if (File.Exists(path))
            {
                canInitPlane = true;
            }
            // When the JSON is missing, GetJsonString hides this window itself once the local read
            // or the download finishes.
            if (String.IsNullOrEmpty(GetMovieData.Jsoncontent))
            {
                isGetJson = false;
                print("-----------------------------获取Json");
                GetJsonString(JsonPath);
            }
            else
            {
                isGetJson = true;
                UIManager.GetInstance().HideWindow(WindowID.WindowID_ARCreat);
                print(GetMovieData.Jsoncontent);

            }
            EventAnalyticsManager.Instance.TrackEvent(this, AppEventAnalyticsId.Course_Deatil_AR_Show, courseId + string.Empty);

        }
        if (go.name == "UIARCreat_ScanBtn")
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_ARCreat);
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_AR);
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Upload1);

        }
        if(go.name == "ARCreateBackButton")
        {
            OnUIHide();
        }
        // The confirm callback sets the main menu index to 3 and switches to the idea library
        // along with the main menu; cancel only closes the box.
        if (go.name == "UIARCreat_SelectBtn")
        {            
            UIManager.GetInstance().ShowMessageBox("作品已上传（或未上传）至思想库，是否前往查看", "取消", delegate (GameObject _go) {
                //点击取消后操作
                UIManager.GetInstance().CloseMessageBox();

            }, "确定", delegate (GameObject _go) {
                //点击确定后操作
                GlbUIControl.CurrentMenuIndex = 3;
                UIManager.GetInstance().CloseMessageBox();
                UIManager.GetInstance().HideWindow(WindowID.WindowID_MessageBox);
                UIManager.GetInstance().HideWindow(WindowID.WindowID_ARCreat);
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIIdeaLibrary);
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMainMenu);
            });
        }
        if (go.name == "UIARCreat_CkxBtn")
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_ARCreat);
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIPublicShow);       
        }
        // Plays the course video from disk, downloading it first with downmovie when file does not
        // exist yet; the button is hidden during the download and shown again by Playermov.
        if (go.name == "UIARCreat_PlayCourseVideo")
        {
            Toast t = new Toast("已点击播放...");
            t.DisplayUnityToast("Canvas", 2f, string.Empty, -280f);

            if (!file.Exists)
            {
                go.SetActive(false);
                vLoading.SetActive(true) ;
                StartCoroutine("downmovie");
            }
            else
            {
                videoclipdownloadStatus = 1;
                print(System.DateTime.Now + "文件存在 直接播放视频");
                t = new Toast("文件存在 直接播放视频");
                t.DisplayUnityToast("Canvas", 2f, string.Empty, -280f);

                vLoading.SetActive(false);
                // The bool argument reaches Playermov's forceplay parameter, and it is true here
                // because the status was just set to 1.
                StartCoroutine("Playermov", videoclipdownloadStatus == 1);
            }
        }
        // Type 1 opens the news window on the mode's Content and Title and makes it return here.
        // Type 2 opens the AR show list filtered by the course group. Both hide this window and
        // the AR window only if the target window was obtained.
        if (go.name == "UIARCreat_ShowGameBtn")
        {
            if (arShowMode != null)
            {
                if (arShowMode.Type == 1)
                {
                    EventAnalyticsManager.Instance.TrackEvent(this, AppEventAnalyticsId.Course_Deatil_Game_Show, courseId + string.Empty);
                    UINews uINews = (UINews)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UINews);
                    if (uINews)
                    {
                        UIManager.GetInstance().HideWindow(WindowID.WindowID_ARCreat);
                        UIManager.GetInstance().HideWindow(WindowID.WindowID_AR);
                        uINews.SetReturnWindowId(WindowID.WindowID_ARCreat);
                        uINews.DoView(arShowMode.Content, arShowMode.Title, false);
                    }
                }
                
                if (arShowMode.Type == 2)
                {
                    UIARShowList uiList = (UIARShowList)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIARShowList);
                    
                    if (uiList)
                    {
                        UIManager.GetInstance().HideWindow(WindowID.WindowID_ARCreat);
                        UIManager.GetInstance().HideWindow(WindowID.WindowID_AR);
                        uiList.queryCourseGroup = courseInfo.CourseGroup;
                        uiList.SetNavigateText(arShowMode.Title);
                        uiList.LoadList();
                    }
                }
            }
        }
        // Opens the parents video page for this course with type 1, returning to this window
        // afterwards.
        if (go.name == "UIARCreat_ParentsVideo")
        {
            
            UIManager.GetInstance().HideWindow(WindowID.WindowID_ARCreat);           
            UIVideoPlayPage videoPage = (UIVideoPlayPage)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIVideoPlayPage);
            videoPage.SetRetrunWindow(WindowID.WindowID_ARCreat, false);
            videoPage.LoadVideo(1, courseId + string.Empty);
            
        }
        // Dismisses the family suggestion overlay that RectPostMsg shows when the course has a
        // video explanation.
        if (go.name == "UIARCreat_FamilySuggestionBtn")
        {
            
            UIARCreat_FamilySuggestionBtn.SetActive(false);
            SuggestionShodaw.gameObject.SetActive(false);
            SuggestionShodawBottom.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 下载课程视频
    /// </summary>
    private IEnumerator downmovie()
    {
        // Downloads Url_movie, with the status at 0 while waiting, then hands the body bytes to
        // creatVideoClip, which writes and plays them.
        Toast t = new Toast("开始下载视频...");
        t.DisplayUnityToast("Canvas", 2f, string.Empty, -280f);
        WWW _www = new WWW(Url_movie);
        videoclipdownloadStatus = 0;
        yield return _www;
        if (_www.isDone)
        {
            t = new Toast("视频加载完成");
            t.DisplayUnityToast("Canvas", 2f, string.Empty, -280f);
            byte[] bytes = _www.bytes;
            creatVideoClip(bytes);
        }
    }

    /// <summary>
    /// Writes the bytes to file through FileInfo.Create, which replaces any existing content, then
    /// marks the clip ready (status 1), hides the spinner and starts playback.
    /// </summary>
    private void creatVideoClip(byte[] bytes)
    {
        Stream _stream = file.Create();
        _stream.Write(bytes, 0, bytes.Length);
        _stream.Close();
        _stream.Dispose();

        videoclipdownloadStatus = 1;
        vLoading.SetActive(false);
        StartCoroutine("Playermov", videoclipdownloadStatus == 1);
    }


    /// <summary>
    /// 播放课程视频
    /// </summary>
    /// <returns></returns>
    private IEnumerator Playermov(bool forceplay = false)
    {
        // Plays when the clip is ready or when the caller forces it; otherwise the coroutine ends
        // without doing anything. Playback uses Url_save as the path, and the play button returns
        // one second after playback is started.
        if (videoclipdownloadStatus == 1 || forceplay)
        {
            Toast t = new Toast("开始播放...");
            t.DisplayUnityToast("Canvas", 2f, string.Empty, -280f);
            Handheld.PlayFullScreenMovie(Url_save, Color.black, FullScreenMovieControlMode.Full);
            yield return new WaitForSeconds(1f);
            playbtn.SetActive(true);
        }
    }

    public void InitScrollBar()
    {
    }

    /// <summary>
    /// Posts a GetCourseContent request with the configured infant id, the course id as a string
    /// and API version 11; RectPostMsg receives the parsed reply. courseId is updated right after
    /// the request starts, before the reply arrives.
    /// </summary>
    public void LoadCourse(int Id)
    {
        GetCourseContent obj = new GetCourseContent();
        obj.InfantId = ConfigManager.GetInstance().obj.InfantId;
        obj.CourseId = Id + string.Empty;
        StartCoroutine(HTTPClient.GetInstance().SendMessage
            (HTTPApiID.HTTPApiID_GetCourseContent, obj, new MsgHandler(RectPostMsg), true, string.Empty, null, API_VER.VER_11));
        courseId = Id;
    }

    /// <summary>
    /// Last stage of the AR chain: downloads the AR mp4 when it is not cached. Otherwise the AR is
    /// ready, so the progress UI is hidden, scan and show are enabled, and clearing wwwARRes stops
    /// Update from drawing asset bundle progress.
    /// </summary>
    private void LoadMovie(string url)
    {
        string path = Application.persistentDataPath + "/AR/" + courseInfo.ARName + ".mp4";
        if (!File.Exists(path))
        {
            print("不存在，要下载");
            StartCoroutine(LoadDownMovie(url));
        }
        else
        {
            downText.gameObject.SetActive(false);
            progressBar.gameObject.SetActive(false);
            scanBtn.SetActive(true);
            showBtn.SetActive(true);
            wwwARRes = null;
        }
    }
    /// <summary>
    /// Saves the mp4 as persistentDataPath/AR/&lt;ARName&gt;.mp4. Setting both progress flags true
    /// stops Update. On error the scan and show buttons are still enabled, but canInitPlane is
    /// false. moviewww is cleared at the end in both cases.
    /// </summary>
    private IEnumerator LoadDownMovie(string url)
    {
        string fileMovieTarget = Application.persistentDataPath + "/AR/" + courseInfo.ARName + ".mp4";
        moviewww = new WWW(url);
        yield return moviewww;
        if (moviewww.error == null)
        {
            if (moviewww.isDone)
            {
                File.WriteAllBytes(fileMovieTarget, moviewww.bytes);
                canInitPlane = true;

                downBtn.SetActive(false);
                scanBtn.SetActive(true);
                showBtn.SetActive(true);
                downText.gameObject.SetActive(false);
                isProgressBar = true;
                isMovieProgressBar = true;
                progressBar.gameObject.SetActive(false);
                // The toast's callback stops every coroutine on this component.
                Toast t = Toast.GetInstance("下载成功", () =>
                {
                    StopAllCoroutines();
                });
                t.DisplayUnityToast("Canvas", 2f, string.Empty, -280f);
                print("视频下载成功");

               }
        }
        else
        {
            canInitPlane = false;
            isMovieProgressBar = true;
            downBtn.SetActive(false);
            downText.gameObject.SetActive(false);
            scanBtn.SetActive(true);
            showBtn.SetActive(true);
            progressBar.gameObject.SetActive(false);
            
            print("-----------------------出错");
        }
        moviewww = null;
    }

    /// <summary>
    /// Uses the cached persistentDataPath/AR/mp4.json when present, read with the platform default
    /// encoding, and otherwise downloads it from url; either way this window is hidden once the
    /// read or download finishes.
    /// </summary>
    private void GetJsonString(string url)
    {
        string JsonFile = Application.persistentDataPath + "/AR/mp4.json";
        if (!File.Exists(JsonFile))
        {
            StartCoroutine(GetJsonContent(url));
        }
        else
        {
            StreamReader sr = new StreamReader(JsonFile, System.Text.Encoding.Default);
            GetMovieData.Jsoncontent = sr.ReadToEnd();
            sr.Close();
            print("本地读取：" + GetMovieData.Jsoncontent);
            isGetJson = true;
            UIManager.GetInstance().HideWindow(WindowID.WindowID_ARCreat);
        }
    }
    /// <summary>
    /// Caches the downloaded bytes to mp4.json and keeps the text in GetMovieData.Jsoncontent. On
    /// error isGetJson stays false and the window is hidden anyway, so the AR screen stays open
    /// without movie data.
    /// </summary>
    private IEnumerator GetJsonContent(string url)
    {
        string JsonFile = Application.persistentDataPath + "/AR/mp4.json";
        WWW www = new WWW(url);
        yield return www;
        print(url);
        if (www.error == null)
        {
            if (www.isDone)
            {
                print("++++++++++++" + www.text);
                File.WriteAllBytes(JsonFile, www.bytes);
                GetMovieData.Jsoncontent = www.text;
                isGetJson = true;              
                print("获取到Json:" + GetMovieData.Jsoncontent);
                UIManager.GetInstance().HideWindow(WindowID.WindowID_ARCreat);
            }
        }
        else
        {
            print("Json下载错误");
            UIManager.GetInstance().HideWindow(WindowID.WindowID_ARCreat);
        }

    }

   
    /// <summary>
    /// Course content callback. courseInfo is replaced before the Message check, so a reply other
    /// than OK leaves an empty CourseInfo and none of the UI or URLs updated.
    /// </summary>
    private void RectPostMsg(JSONNode N)
    {
        courseInfo = new CourseInfo();
        string message = (string)N["Message"];

        if (message == "OK")
        {
            Debug.Log("RectPostMsgOK:");
            string Id = (string)N["Data"]["Course"]["Id"];
            string Introduce = (string)N["Data"]["Course"]["Introduce"];
            string Title = (string)N["Data"]["Course"]["Title"];
            string Advice = (string)N["Data"]["Course"]["Advice"];
            string TVThumb = (string)N["Data"]["Course"]["TvThumb"];
            string CourseCode = (string)N["Data"]["Course"]["CourseCode"];
            string Thumb = (string)N["Data"]["Course"]["Thumb"];
            int Levels = N["Data"]["Course"]["Levels"].AsInt;
            string CourseGroup = N["Data"]["Course"]["CourseGroup"].Value;
            string ar_mode = N["Data"]["Course"]["ARShowMode"].Value;
            // A literal null text for CourseGroup or ARShowMode becomes an empty string, so
            // CheckRes treats a missing mode as type 0.
            CourseGroup = CourseGroup == "null" ? string.Empty : CourseGroup;
            ar_mode = ar_mode == "null" ? string.Empty : ar_mode;

            isShowMovie = N["Data"]["IsHasVideoExplain"].AsBool;
            // Remote layout: the mp4 and jpg sit under the course Id folder, the JSON file is
            // shared by all courses, and the asset bundle comes from the v3 Android folder, named
            // by course code. For example, Id 12 and code C1 give
            // .../CourseResourcesFile/12/client/C1.jpg.
            if (downLoadTest)
            {
                movieStr = Application.streamingAssetsPath + "/" + CourseCode + ".mp4";
                JsonPath = Application.streamingAssetsPath + "/MovieData.json";
                ImageTargetUrl = Application.streamingAssetsPath + "/" + CourseCode + ".jpg";
                ARResUrl = Application.streamingAssetsPath + "/" + CourseCode + ".assetbundle";
                
            }
            else
            {
                movieStr = HTTPClient.GetInstance().ArResourcesUrl + "CourseResourcesFile/" + Id + "/client/video/ar.mp4";
                JsonPath = HTTPClient.GetInstance().ArResourcesUrl + "CourseResourcesFile/MovieData.json";
                ImageTargetUrl = HTTPClient.GetInstance().ArResourcesUrl + "CourseResourcesFile/" + Id + "/client/" + CourseCode + ".jpg";
                ARResUrl = HTTPClient.GetInstance().ArResourcesUrl + "CourseResourcesFile/ARAssetbundle/v3/Android/" + CourseCode + ".assetbundle";
            }
            courseInfo.Title = Title;
            courseInfo.TvThumb = TVThumb;
            courseInfo.ARName = CourseCode;
            courseInfo.Id = Id;
            courseInfo.MusicId = 1;
            courseInfo.TemplateId = 1;
            courseInfo.Introduce = Introduce;
            courseInfo.Describ = string.Empty;
            courseInfo.Thumb = Thumb;
            courseInfo.Levels = Levels;
            courseInfo.CourseGroup = CourseGroup;
            courseInfo.ARShowMode = ar_mode;
            // Publishes the parsed course to ClassRoomManager, where other windows can read it.
            ClassRoomManager.GetInstance().CurrCourse = courseInfo;

            // Line breaks in the platform's NewLine form are removed from the introduction before
            // it is shown; the advice is shown as it arrives.
            objText1.text = Introduce.Replace(Environment.NewLine, String.Empty);
            objText2.text = Advice;


            topTitel.text = Title;
            // Order matters: LoadVideo reads courseInfo.TvThumb, LimitSlide measures the texts
            // just set and CheckRes parses courseInfo.ARShowMode, all assigned above.
            LoadVideo();
            LimitSlide();
            CheckRes();
            Vector3 vTemp = objText2.gameObject.transform.localPosition;
            //是否有视频解说
            if (isShowMovie)
            {
                // Pushes the advice text down to y -951 to make room for the parents video button.
                objText2.gameObject.transform.localPosition = new Vector3(vTemp.x, -951, vTemp.z);
                GameUtility.FindDeepChild<Button>(this.gameObject, "UIARCreat_ParentsVideo").gameObject.SetActive(true);
                UIARCreat_FamilySuggestionBtn.SetActive(true);
                SuggestionShodaw.gameObject.SetActive(true);
                SuggestionShodawBottom.gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Loads the TV thumbnail into imgTV from the cache file courseTV&lt;courseId&gt;.jpg when it
    /// exists, otherwise from TvThumb. saveFile tells RectTexture whether to write the result back
    /// to the cache, and the course directory is created first so that a later save has a folder to
    /// write into.
    /// </summary>
    private void LoadTVThumb(string TvThumb)
    {
        DirectoryInfo dircourseTV = new DirectoryInfo(Application.persistentDataPath + "/course");
        dircourseTV.Create();
        string targetpathTV = Application.persistentDataPath + "/course/courseTV" + courseId + ".jpg";

        //判断TV上的模型是否存在
        if (File.Exists(targetpathTV))
        {
            StartCoroutine(HTTPClient.GetInstance().LoadTexture("file:///" + targetpathTV, new TextureHandler(RectTexture)));
            saveFile = false;
        }
        else
        {
            StartCoroutine(HTTPClient.GetInstance().LoadTexture(TvThumb, new TextureHandler(RectTexture)));
            saveFile = true;
        }
    }

    /// <summary>
    /// Texture callback for LoadTVThumb; caching happens only after a network load.
    /// </summary>
    private void RectTexture(Texture2D tex)
    {
        imgTV.texture = tex;
        if (saveFile)
        {
            SaveFile(tex);
        }
    }
    /// <summary>
    /// Caches a thumbnail as persistentDataPath/course/courseTV&lt;courseId&gt;.jpg. The JPG bytes
    /// are taken before Compress, so the file keeps the uncompressed pixels while the texture in
    /// memory is compressed.
    /// </summary>
    private void SaveFile(Texture2D tex)
    {
        string targetpath = Application.persistentDataPath + "/course/courseTV" + courseId + ".jpg";
        Debug.Log("SaveFile:" + targetpath);
        byte[] bytes = tex.EncodeToJPG();
        tex.Compress(true);
        tex.Apply();
        CreatDir(Application.persistentDataPath + "/course/");
        File.WriteAllBytes(targetpath, bytes);
    }
    /// <summary>
    /// 创建文件夹
    /// </summary>
    public void CreatDir(string path)
    {
        // Creates the directory, including missing parents, only when it does not already exist.
        DirectoryInfo dirAR = new DirectoryInfo(path);
        if (!dirAR.Exists)
        {
            dirAR.Create();
        }
    }

    public void SetCourseContent()
    {

    }

    /// <summary>
    /// Replaces the embedded course video player. Every existing ChildVideoPalyer under Content,
    /// inactive ones included, is destroyed first so that repeated replies do not stack players.
    /// The new player streams video.mp4 for this course from the OSS URL and takes its cover from
    /// the cached courseTV file, or from TvThumb, which is then cached.
    /// </summary>
    private void LoadVideo()
    {
        imgTV.gameObject.SetActive(false);
        Transform trParent = GameUtility.FindDeepChild(this.gameObject, "Content");
        foreach (ChildVideoPalyer old in trParent.GetComponentsInChildren<ChildVideoPalyer>(true))
        {
            GameObject.Destroy(old.gameObject);
        }
        string uiprefPath = UIResourceDefine.UIPrefabPath + "ChildVideoPalyer";
        GameObject prefab = Resources.Load<GameObject>(uiprefPath);
        GameObject go = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
        ChildVideoPalyer videoPlayer = go.GetComponent<ChildVideoPalyer>();

        if (videoPlayer)
        {
            string strUrl = string.Format("{0}CourseResourcesFile/{1}/AR/video.mp4", HTTPClient.GetInstance().OssUrl, courseId);
            string coverUrl = string.Format("{0}/course/courseTV{1}.jpg", Application.persistentDataPath, courseId);
            videoPlayer._location = RenderHeads.Media.AVProVideo.MediaPlayer.FileLocation.AbsolutePathOrURL;
            videoPlayer._videoFiles = new string[] { strUrl };


            // The cover uses the same cache file as LoadTVThumb and SaveFile.
            if (File.Exists(coverUrl))
            {
                StartCoroutine(HTTPClient.GetInstance().LoadTextureAction("file:///" + coverUrl, (tex) =>
                {
                    videoPlayer._coverRawImage.texture = tex;                    
                }));
            }
            else
            {
                StartCoroutine(HTTPClient.GetInstance().LoadTextureAction(courseInfo.TvThumb, (tex) =>
                {
                    videoPlayer._coverRawImage.texture = tex;                    
                    SaveFile(tex);
                }));
            }

            // Reports a video play analytics event for this course whenever the player invokes
            // VLoadAction.
            videoPlayer.VLoadAction = () =>
            {
                EventAnalyticsManager.Instance.TrackEvent(this, AppEventAnalyticsId.Course_Deatil_VideoPlay, courseId + string.Empty);
            };
            go.transform.SetParent(trParent);
            go.transform.localScale = Vector3.one;
            // Set after parenting, so the position and scale are local to Content.
            go.transform.localPosition = new Vector3(0, -269);
        }
    }

    /// <summary>
    /// Leaves the course page: forces portrait if another orientation is active, selects main menu
    /// index 1, hides this window and shows the AR and main menu windows. It then clears downText,
    /// wwwARRes and file; clearing wwwARRes ends Update's asset bundle progress.
    /// </summary>
    public override void OnUIHide()
    {
        if (Screen.orientation != ScreenOrientation.Portrait)
        {
            Screen.orientation = ScreenOrientation.Portrait;
        }
        GlbUIControl.CurrentMenuIndex = 1;
        UIManager.GetInstance().HideWindow(WindowID.WindowID_ARCreat);
        //plane暂时不做隐藏处理
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_AR);
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMainMenu);
        downText.text = string.Empty;
        wwwARRes = null;
        file = null;
    }

    /// <summary>
    /// Enables scrolling for each text area only when its text is longer than 240 characters; a
    /// 200-character introduction, for example, leaves classIntroduce disabled.
    /// </summary>
    public void LimitSlide()
    {
        classIntroduce.enabled = objText1.text.Length > 240 ? true : false;
        parentSuggest.enabled = objText2.text.Length > 240 ? true : false;
    }

    /// <summary>
    /// Parses the ARShowMode JSON into arShowMode, with empty meaning type 0. For type 0, the
    /// download button shows if either the image target jpg or the asset bundle is missing locally;
    /// otherwise scan and show appear. Type -1 hides every AR action, types 1 and 2 show only the
    /// game button, and any other type leaves the four buttons unchanged.
    /// </summary>
    private void CheckRes()
    {
        // 收集显示方式。

        arShowMode = new ARShowMode();
        if (string.IsNullOrEmpty(courseInfo.ARShowMode))
        {
            arShowMode.Type = 0;
        }
        else
        {
            arShowMode = JsonUtility.FromJson<ARShowMode>(courseInfo.ARShowMode);
        }

        if(arShowMode.Type == 0)
        {
            string mpath = Application.persistentDataPath + "/AR/" + courseInfo.ARName + ".jpg";
            string rpath = Application.persistentDataPath + "/AR/" + courseInfo.ARName + ".assetbundle";

            if (!File.Exists(mpath) || !File.Exists(rpath))
            {

                downBtn.SetActive(true);
                scanBtn.SetActive(false);
                showBtn.SetActive(false);
                showGameBtn.SetActive(false);
            }
            else
            {
                downBtn.SetActive(false);
                scanBtn.SetActive(true);
                showBtn.SetActive(true);
                showGameBtn.SetActive(false);
            }
        }
        else
        if(arShowMode.Type == -1)
        {
            downBtn.SetActive(false);
            scanBtn.SetActive(false);
            showBtn.SetActive(false);
            showGameBtn.SetActive(false);
        }
        else
        if(arShowMode.Type == 1 || arShowMode.Type == 2)
        {
            showGameBtn.SetActive(true);
            downBtn.SetActive(false);
            scanBtn.SetActive(false);
            showBtn.SetActive(false);

            return;
        }
    }
    /// <summary>
    /// 加载ImageTarget
    /// </summary>
    /// <param name="url"></param>
    public void LoadImageTarget(string url)
    {
        // Entry to the AR download chain: fetches the image target jpg if it is absent, otherwise
        // goes straight on to the asset bundle. The progress UI is then switched on and
        // isProgressBar is reset to false, so Update draws progress while wwwARRes is live.
        string path = Application.persistentDataPath + "/AR/" + courseInfo.ARName + ".jpg";
        if (!File.Exists(path))
        {
            StartCoroutine(LoadTexture(url));
        }
        else
        {
            LoadARRes(ARResUrl);
        }
        downText.gameObject.SetActive(true);
        downText.text = "网络连接中...";
        downBtn.SetActive(false);
        progressBar.gameObject.SetActive(true);
        progressBar.value = 0;
        isProgressBar = false;
    }

    /// <summary>
    /// Downloads the image target. On error it shows a missing AR resource message, hides the
    /// progress UI and restores the download button; on success it saves the image and moves on.
    /// </summary>
    public IEnumerator LoadTexture(string path)
    {
        WWW www = new WWW(path);

        Debug.Log(www.url);

        yield return www;

        if (www.error != null)
        {
            Debug.Log("LoadTexture Error:" + www.url + ";" + www.error);

            UIManager.GetInstance().ShowMessageBox(courseInfo.Title + " AR资源不存在！");
            downText.gameObject.SetActive(false);
            progressBar.gameObject.SetActive(false);
            downBtn.SetActive(true);
        }
        else
        if (www.isDone)
        {

            Texture2D tex = www.texture;
            SaveImageTarget(tex);
        }
    }
    /// <summary>
    /// Writes the target as persistentDataPath/AR/&lt;ARName&gt;.jpg, the file that CheckRes and
    /// LoadImageTarget test for, then starts the asset bundle stage.
    /// </summary>
    private void SaveImageTarget(Texture2D tex)
    {
        string targetpath = Application.persistentDataPath + "/AR/" + courseInfo.ARName + ".jpg";
        Debug.Log("ARRes SaveImageTarget:" + targetpath);
        byte[] bytes = tex.EncodeToJPG();
        tex.Compress(true);
        tex.Apply();
        CreatDir(Application.persistentDataPath + "/AR/");
        File.WriteAllBytes(targetpath, bytes);
        LoadARRes(ARResUrl);
    }


    /// <summary>
    /// Second stage: downloads the asset bundle if it is not cached, otherwise goes on to the movie
    /// stage.
    /// </summary>
    public void LoadARRes(string url)
    {
        string path = Application.persistentDataPath + "/AR/" + courseInfo.ARName + ".assetbundle";
        if (!File.Exists(path))
        {
            StartCoroutine(DownLoadARRes(url));
        }
        else
        {
            LoadMovie(movieStr);
        }
    }

    /// <summary>
    /// On error it shows the failing URL and ends the chain with both progress flags true. On
    /// success it writes &lt;ARName&gt;.assetbundle and starts the movie stage. isMovieProgressBar
    /// is set false only after LoadMovie returns, so Update draws the movie phase while moviewww is
    /// live.
    /// </summary>
    public IEnumerator DownLoadARRes(string path)
    {
        wwwARRes = new WWW(path);

        Debug.Log(wwwARRes.url);

        yield return wwwARRes;

        if (wwwARRes.error != null)
        {
            Debug.Log("LoadARRes Error:" + wwwARRes.error);
            UIManager.GetInstance().ShowMessageBox("下载错误！" + wwwARRes.url);
            downText.gameObject.SetActive(false);
            progressBar.gameObject.SetActive(false);
            isProgressBar = true;
            isMovieProgressBar = true;
        }
        else
        if (wwwARRes.isDone)
        {
            byte[] bytes = wwwARRes.bytes;
            CreatDir(Application.persistentDataPath + "/AR/");
            string targetpath = Application.persistentDataPath + "/AR/" + courseInfo.ARName + ".assetbundle";
            File.WriteAllBytes(targetpath, bytes);
            LoadMovie(movieStr);
            isMovieProgressBar = false;
            isProgressBar = true;
        }

    }

    // Update is called once per frame
    void Update ()
    {

        // Draws download progress while a request is live and its stage is not marked finished.
        // The asset bundle phase maps its progress straight to 0..1, and the movie phase is
        // squeezed into the last third as progress/3 + 2/3.
        if (wwwARRes != null || moviewww != null)
        {
            if (isProgressBar == false || isMovieProgressBar == false)
            {
                // With no movie request, the live request must be wwwARRes, so its progress is
                // shown directly.
                if (moviewww == null)

                {
                    downText.text = "正在下载请稍后 " + (int)(wwwARRes.progress * 100) + "%";

                    progressBar.gameObject.SetActive(true);
                    progressBar.value = wwwARRes.progress;
                }
                else
                {
                    if (isMovieProgressBar == false)
                    {
                        // Example: a movie progress of 0.5 gives 0.5/3 + 2/3 = 0.833, shown as
                        // 83%, and a finished movie reads 100%.
                        downText.text = "正在下载请稍后 " + (int)((moviewww.progress / 3 + (float)2 / 3) * 100) + "%";
                        progressBar.gameObject.SetActive(true);
                        progressBar.value = (moviewww.progress / 3 + (float)2 / 3);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Swipe callback: a rightward swipe whose start x is 50 or less closes the page the same way
    /// the back button does.
    /// </summary>
    void OnSwipe(SwipeGesture gesture)
    {
        //显示名称
        Debug.Log("SwipeGesture gesture detected at " + gesture.Position + ". It was sent by " + gesture.Recognizer.name);

        //显示方式详细信息
        Vector2 Move = gesture.Move;
        float Velocity = gesture.Velocity;
        FingerGestures.SwipeDirection Direction = gesture.Direction;
        Debug.Log("OnSwipe,move=" + Move.ToString() + ",velocity=" + Velocity + ",direction=" + Direction.ToString());

        //方向判断
        if (Direction == FingerGestures.SwipeDirection.Right)
        {
            if (gesture.StartPosition.x <= 50)
            {
                OnUIHide();
            }
        }
    }
}
