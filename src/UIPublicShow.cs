/*
 * Runs the window where a user writes, edits and publishes a maker-show work: a name, a
 * description, photos, an optional short video and recording, and a creative theme. Start asks
 * H5WorkManager to load the stored draft, and InitDraft then fills the lists and inputs from it.
 * The public CallBack methods redraw one panel at a time from the draft or from their arguments,
 * and buttons that open another window save the typed text first. Publishing checks the input,
 * uploads the media, posts a PublicH5Work and opens the preview on success. H5WorkManager's h5work
 * keeps local file paths, while publicH5work gathers the uploaded URLs.
 */
using Assets.Scripts.UIModule;
using AliyunOss;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using PriveRia;


/// <summary>
/// Leaving happens through OnUIHide, which goes back to returnWindowID; the back button and Escape
/// first pass through ConfirmSaveDraft.
/// </summary>
public class UIPublicShow : UIBaseWindow
{
    [HideInInspector]
    public GlbUIControl glbui_Control;


    private GameObject UIPublicShow_ImgList;
    private GameObject UIPublicShow_VideoList;
    private InputField inputName;
    private InputField inputNote;
    private Text charNumber;
    private GameObject showCoursePanel;


    private GameObject TipObject;
    string thumb;
    string description;
    string workName;
    /// <summary>
    /// Rebuilt by LoadUploadFile as (kind, file bytes) pairs, one for each path that could be read.
    /// </summary>
    public List<KeyValuePair<int, byte[]>> uploadList = new List<KeyValuePair<int, byte[]>>();
    WindowID returnWindowID = WindowID.WindowID_Home;
    private int imgCount;
    /// <summary>
    /// Holds the remote URLs and copied fields for the publish request, so the draft keeps its
    /// local paths and can be published again after a failed upload.
    /// </summary>
    private AddH5Work publicH5work = new AddH5Work();
    private bool isShowHomeMenuTab = false;
    /// <summary>
    /// True only while the keep/discard dialog from ConfirmSaveDraft is open; both dialog buttons
    /// set it back to false.
    /// </summary>
    [HideInInspector]
    public bool isInConfirmState;
    private bool isPublic;

    public UIPublicShow()
    {
    }

    void Awake()
    {
        CanInvokeUpdateCheck = false;
        // Expects an object named UIManager with a GlbUIControl in the scene, or GetComponent is
        // called on null.
        glbui_Control = GameObject.Find("UIManager").GetComponent<GlbUIControl>();


        UIPublicShow_ImgList = GameUtility.FindDeepChild(gameObject, "UIPublicShow_ImgList").gameObject;
        UIPublicShow_VideoList = GameUtility.FindDeepChild(gameObject, "UIPublicShow_VideoList").gameObject;
        inputName = GameUtility.FindDeepChild<InputField>(gameObject, "UIPublicShow_InputName");
        inputNote = GameUtility.FindDeepChild<InputField>(gameObject, "UIPublicShow_InputNote");
        charNumber = GameUtility.FindDeepChild<Text>(gameObject, "Text_charNumber");

        TipObject = GameUtility.FindDeepChild(gameObject, "UIPublicShow_Tip").gameObject;

        // Hides the loading/success overlay so it only appears once publishing starts.
        ShowTips(-1);

        AliyunOssConfig.SetConfig(this);

        // With no organisation id the user is told to claim a course first, and confirming closes
        // the window through OnUIHide.
        if(string.IsNullOrEmpty(ConfigManager.GetInstance().obj.OrganId))
        {
            UIManager.GetInstance().ShowMessageBox("领取课程后再来发布创客秀哦", "确定", a =>
            {
                UIManager.GetInstance().CloseMessageBox(null);
                OnUIHide();
            });
        }
    }


    void Start()
    {
        EventAnalyticsManager.Instance.TrackPage(this, AppPageAnalyticsId.PublicShow, string.Empty);

        BtnOnClick("UIPublicShow_BackBtn", OnClick);
        BtnOnClick("UIPublicShow_PublishBtn", OnClick);

        // InitDraft runs as the load callback, so the inputs and media lists are filled only after
        // the draft is available.
        H5WorkManager.GetInstance(true).LoadDraft(this, InitDraft);
        BtnOnClick("UIPublicShow_SelThemeBtn", OnClick);
        BtnOnClick("UIPublicShow_RecoardBtn", OnClick);


    }

    void Update()
    {
        // On Android Unity reports the back button as Escape, so it follows the same draft prompt
        // as the on-screen back button.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ConfirmSaveDraft();
        }
    }

    /// <summary>
    /// Each branch that opens another window calls saveText first, so text typed here is in the
    /// stored draft when this window is hidden.
    /// </summary>
    void OnClick(GameObject go)
    {
        if (go.name == "UIPublicShow_RecoardBtn")
        {
            saveText();
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIRecorder);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIPublicShow);
        }
        else if (go.name == "UIPublicShow_BackBtn")
        {
            ConfirmSaveDraft();
        }
        else if (go.name == "UIPublicShow_PublishBtn")
        {
            publicShow();
        }
        else if (go.name == "UIPublicShow_SelectCourseBtn" || go.name == "UIPublicShow_SelectCoursePanel")
        {
            saveText();
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UICoursePicker);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIPublicShow);
        }
        else if(go.name=="UIPublicShow_SelThemeBtn")
        {
            saveText();
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIAssociatedTheme);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIPublicShow);
        }
    }

    public override void OnUIShow()
    {
    }

    /// <summary>
    /// Also hides the full-screen preview, then shows the window given to SetReturnWindowId (Home
    /// by default) and, if asked, the main menu tab.
    /// </summary>
    public override void OnUIHide()
    {
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIPublicShow);
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIFullPreview);
        UIManager.GetInstance().ShowWindow(returnWindowID);
        if (isShowHomeMenuTab)
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMainMenu);
        }
    }

    /// <summary>
    /// Must be called before the window closes for the return target to apply; the menu flag is
    /// optional and false by default.
    /// </summary>
    public void SetReturnWindowId(WindowID returnWin, bool isShowHomeMenu = false)
    {
        returnWindowID = returnWin;
        isShowHomeMenuTab = isShowHomeMenu;
    }

    /// <summary>
    /// Replaces the course button with a panel showing the title and level. For example, Title
    /// "Robot", Levels 3 and LevelsName "L" give "Robot#3L", since the int and string join as text.
    /// Always returns true.
    /// </summary>
    public bool CallBackCoursePicker(string Thumb, string Title, int Levels, string LevelsName)
    {
        GameObject UIPublicShow_SelectCourse = GameObject.Find("UIPublicShow_SelectCourse");
        // GameObject.Find only returns active objects, so the course section must be active when
        // this runs.
        GameObject UIPublicShow_SelectCourseBtn = UIPublicShow_SelectCourse.transform.Find("UIPublicShow_SelectCourseBtn").gameObject;
        showCoursePanel = UIPublicShow_SelectCourse.transform.Find("UIPublicShow_SelectCoursePanel").gameObject;

        Text text = GameUtility.FindDeepChild(showCoursePanel, "Text").GetComponent<Text>();
        text.text = string.Format("{0}#{1}", Title, Levels + LevelsName);

        // 显示图片
        StartCoroutine(HTTPClient.GetInstance().LoadTexture(Thumb, LoadShowCrouseRectTexture));


        // Hides the select button and shows the filled panel in its place.
        UIPublicShow_SelectCourseBtn.SetActive(false);
        showCoursePanel.SetActive(true);
        return true;
    }

    /// <summary>
    /// Shows the recording length in place of the record label, for example Second 15 gives "15秒".
    /// </summary>
    public bool CallBackAudioPicker(int Second)
    {
        GameObject recordBtn = GameObject.Find("UIPublicShow_RecoardBtn");
        GameObject Text_record = recordBtn.transform.Find("Text_record").gameObject;
        GameObject Panel_RecordTime = recordBtn.transform.Find("Panel_RecordTime").gameObject;

        Text text = GameUtility.FindDeepChild(Panel_RecordTime, "Text").GetComponent<Text>();
        text.text = Second + "秒";

        Text_record.SetActive(false);
        Panel_RecordTime.SetActive(true);
        return true;
    }

    /// <summary>
    /// Shows the chosen theme wrapped in hashes, for example "Space" gives "#Space#", and hides the
    /// theme button's own panel.
    /// </summary>
    public bool CallBackCreativeThemePicker(string Title)
    {
        GameObject themeBtn = GameUtility.FindDeepChild(gameObject, "UIPublicShow_SelThemeBtn").gameObject;
        GameObject BtnPanel= GameUtility.FindDeepChild(themeBtn, "BtnPanel").gameObject;
        GameObject ShowPanel = GameUtility.FindDeepChild(themeBtn, "ShowPanel").gameObject;

        Text text = GameUtility.FindDeepChild<Text>(ShowPanel, "Text");
        text.text = string.Format("#{0}#", Title);

        BtnPanel.SetActive(false);
        ShowPanel.SetActive(true);
        return true;
    }


    /// <summary>
    /// 根据图片路径列表，加载图片，并加到图片容器中
    /// </summary>
    public bool CallBackImagePicker()
    {
        // The photo count picks the layout: 0 gives only the add placeholder, 1 gives one photo
        // plus the placeholder, and 2 gives two photos with no placeholder.
        int imgCount = H5WorkManager.GetInstance(false).GetPhotoPathCount();

        string prefabName = string.Empty;
        string prefabDefault = string.Empty;
        switch (imgCount)
        {
            case 0:
                prefabDefault = "ShowPhotoDefault";
                SetGridCellSize(UIPublicShow_ImgList, 350f, 184f);
                break;
            case 1:
                prefabName = "ShowPhotoSelected";
                prefabDefault = "ShowPhotoDefault";
                SetGridCellSize(UIPublicShow_ImgList, 350f, 184f);
                break;
            case 2:
                prefabName = "ShowPhotoSelected";
                SetGridCellSize(UIPublicShow_ImgList, 350f, 184f);
                break;
        }

        Transform transform = UIPublicShow_ImgList.transform;
        int count = transform.childCount;
        // Destroy takes effect at the end of the frame, so childCount and GetChild indices stay
        // valid while the old items are queued for removal.
        for (int i = 0; i < count; i++)
        {
            GameObject item = transform.GetChild(i).gameObject;
            if (item)
            {
                Destroy(item);
            }
        }

        // Each path gets its own selected-photo item named with its index, for example
        // ShowPhotoSelected_0 and ShowPhotoSelected_1.
        List<string> imgInfoPathList = H5WorkManager.GetInstance(false).GetPhotoPaths();
        //添加图片
        for (int i = 0; i < imgCount; i++)
        {
            string path = imgInfoPathList[i];


            string str = UIResourceDefine.UIPrefabPath + prefabName;
            GameObject res = Resources.Load<GameObject>(str);
            GameObject go = Instantiate(res, Vector3.zero, Quaternion.identity);
            go.name = prefabName + "_" + i;
            ShowPhotoSelected img = go.GetComponent<ShowPhotoSelected>();
            img.SetImage(path);
            img.transform.SetParent(transform);
            img.transform.localScale = Vector3.one;
        }

        GameObject goDefault = null;
        // The placeholder is added after the photos, so it sits last in the grid.
        if (!string.IsNullOrEmpty(prefabDefault))
        {
            string strDefault = UIResourceDefine.UIPrefabPath + prefabDefault;
            GameObject resDefault = Resources.Load<GameObject>(strDefault);
            goDefault = Instantiate(resDefault, Vector3.zero, Quaternion.identity);
            goDefault.name = prefabDefault;
            ShowPhotoDefault imgDefault = goDefault.GetComponent<ShowPhotoDefault>();
            imgDefault.transform.SetParent(transform);
            imgDefault.transform.localScale = Vector3.one;
        }

        // FindObjectsOfTypeAll also returns inactive objects, so every NativeEditBox found,
        // including ones not currently active, is made visible again.
        UnityEngine.Object[] objarr = Resources.FindObjectsOfTypeAll(typeof(NativeEditBox));
        if (objarr != null && objarr.Length > 0)
        {
            foreach (UnityEngine.Object o in objarr)
            {
                NativeEditBox editBox = o as NativeEditBox;
                if (editBox)
                {
                    editBox.SetVisible(true);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Always leaves exactly one child in the video grid: the selected item when the draft has a
    /// video thumbnail, otherwise the empty placeholder.
    /// </summary>
    public bool CallBackVideoPicker()
    {
        //清空容器
        string prefabName = string.Empty;
        string VideoTempThumb = H5WorkManager.GetInstance(false).h5work.VideoTempThumb;
        string LocalVideoPath = H5WorkManager.GetInstance(false).h5work.VideoURL;
        // The choice depends only on the temporary thumbnail; the local video path is passed along
        // for the selected item.
        if (!string.IsNullOrEmpty(VideoTempThumb))
        {
            prefabName = "ShowShortVideoSelected";
            SetGridCellSize(UIPublicShow_VideoList, 350f, 224f);
        }
        else
        {
            prefabName = "ShowShortVideoDefault";
            SetGridCellSize(UIPublicShow_VideoList, 350f, 224f);
        }

        Transform transform = UIPublicShow_VideoList.transform;
        int count = transform.childCount;
        // Same deferred-destroy clearing as the photo grid.
        for (int i = 0; i < count; i++)
        {
            GameObject item = transform.GetChild(i).gameObject;
            if (item)
            {
                Destroy(item);
            }
        }

        GameObject res = Resources.Load<GameObject>(UIResourceDefine.UIPrefabPath + prefabName);
        GameObject go = Instantiate(res, Vector3.zero, Quaternion.identity);
        go.name = prefabName;

        if (prefabName == "ShowShortVideoSelected")
        {
            ShowShortVideoSelected video = go.GetComponent<ShowShortVideoSelected>();
            // The selected item gets both the thumbnail and the local file path.
            video.SetImage(VideoTempThumb, LocalVideoPath);
            video.transform.SetParent(transform);
            video.transform.localScale = Vector3.one;
        }
        else
        {
            ShowShortVideoDefault videoDefault = go.GetComponent<ShowShortVideoDefault>();
            videoDefault.transform.SetParent(transform);
            videoDefault.transform.localScale = Vector3.one;
        }

        // Makes all NativeEditBox instances visible again, as after the photo list is rebuilt.
        UnityEngine.Object[] objarr = Resources.FindObjectsOfTypeAll(typeof(NativeEditBox));
        if (objarr != null && objarr.Length > 0)
        {
            foreach (UnityEngine.Object o in objarr)
            {
                NativeEditBox editBox = o as NativeEditBox;
                if (editBox)
                {
                    editBox.SetVisible(true);
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Expects a GridLayoutGroup on the given object; width and height are set together.
    /// </summary>
    private void SetGridCellSize(GameObject grid, float x, float y)
    {
        UnityEngine.UI.GridLayoutGroup gridLayout = grid.GetComponent<UnityEngine.UI.GridLayoutGroup>();
        gridLayout.cellSize = new Vector2(x, y);
    }

    /// <summary>
    /// Runs when the course thumbnail download finishes and uses showCoursePanel, which
    /// CallBackCoursePicker sets before starting the download; a null texture leaves the old image
    /// in place.
    /// </summary>
    private void LoadShowCrouseRectTexture(Texture2D tex)
    {
        if (tex != null)
        {
            RawImage rawImage = GameUtility.FindDeepChild(showCoursePanel, "RawImage").GetComponent<RawImage>();
            //使用texture赋值给rawimage显示图片
            rawImage.texture = tex;
        }
    }

    /// <summary>
    /// 显示未上传图片时的显示图片
    /// </summary>
    private void InitImageAndVideoList()
    {
        // Sets the same cell sizes the picker callbacks use and adds one placeholder to each grid
        // without clearing them first, so it is meant for a grid that is still empty.
        SetGridCellSize(UIPublicShow_ImgList, 350f, 184f);
        SetGridCellSize(UIPublicShow_VideoList, 350f, 224f);

        string str = UIResourceDefine.UIPrefabPath + "ShowPhotoDefault";
        GameObject res = Resources.Load<GameObject>(str);
        GameObject go = Instantiate(res, Vector3.zero, Quaternion.identity);
        go.name = "ShowPhotoDefault";
        ShowPhotoDefault img = go.GetComponent<ShowPhotoDefault>();
        img.transform.SetParent(UIPublicShow_ImgList.transform);
        img.transform.localScale = Vector3.one;

        string strvideo = UIResourceDefine.UIPrefabPath + "ShowShortVideoDefault";
        GameObject resVideo = Resources.Load<GameObject>(strvideo);
        GameObject goVideo = Instantiate(resVideo, Vector3.zero, Quaternion.identity);
        goVideo.name = "ShowShortVideoDefault";
        ShowShortVideoDefault video = goVideo.GetComponent<ShowShortVideoDefault>();
        video.transform.SetParent(UIPublicShow_VideoList.transform);
        video.transform.localScale = Vector3.one;
    }


    /// <summary>
    /// 加载创客秀草稿信息
    /// </summary>
    private void InitDraft()
    {
        // Without a stored draft the inputs stay empty and only the placeholders are shown.
        bool isHasDraft = H5WorkManager.GetInstance(false).isHasDraft;
        AddH5Work draft = H5WorkManager.GetInstance(false).h5work;

        if (!isHasDraft)
        {
            InitImageAndVideoList();
            return;
        }
        // If either photos or a video exist, both lists are rebuilt from the draft; only when both
        // are missing are plain placeholders used.
        if ((draft.ImgURL == null || draft.ImgURL.Count == 0) && string.IsNullOrEmpty(draft.VideoURL))
        {
            InitImageAndVideoList();
        }
        else
        {
            CallBackImagePicker();
            CallBackVideoPicker();
        }

        // 文字草稿
        inputName.text = draft.Name;
        inputNote.text = draft.Describ;

        // A theme id of "0" counts as no theme, so the theme panel keeps its button.
        if (!string.IsNullOrEmpty(draft.CreativeTheme.Id) && draft.CreativeTheme.Id != "0")
        {
            CallBackCreativeThemePicker(draft.CreativeTheme.Title);
        }
    }

    /// <summary>
    /// 发布创客秀
    /// </summary>
    private void publicShow()
    {
       
        // Checks run in order (name, description, at least one photo, theme) and stop at the first
        // failure; video and recording are optional.
        AddH5Work draft = H5WorkManager.GetInstance(false).h5work;

        if (string.IsNullOrEmpty(inputName.text))
        {
            UIManager.GetInstance().ShowMessageBox("请输入创意名称！");
            return;
        }
        else if (string.IsNullOrEmpty(inputNote.text))
        {
            UIManager.GetInstance().ShowMessageBox("请输入创意描述！");
            return;
        }
        else if (draft.ImgURL == null || draft.ImgURL.Count <= 0)
        {
            UIManager.GetInstance().ShowMessageBox("请添加作品照片！");
            return;
        }
        else if (draft.CreativeTheme == null || string.IsNullOrEmpty(draft.CreativeTheme.Id))
        {
            UIManager.GetInstance().ShowMessageBox("请选择创意主题！");
            return;
        }
        // The loading overlay stays up until an upload fails, publishing fails, or the success tip
        // is shown by RecvPublic.
        ShowTips(0);

        draft.Name = inputName.text;
        draft.Describ = inputNote.text;

        // The typed text is saved to the draft before any upload, so it is kept if publishing
        // fails later.
        H5WorkManager.GetInstance(false).SaveDraft();

        //public mark user fill info
        publicH5work.InfantId = draft.InfantId;
        publicH5work.WorkCourse = draft.WorkCourse;
        publicH5work.MusicId = draft.MusicId;
        publicH5work.TemplateId = draft.TemplateId;

        publicH5work.Describ = draft.Describ;
        publicH5work.Name = draft.Name;

        publicH5work.CreativeTheme = draft.CreativeTheme;

        if (draft.ImgURL.Count > 0)
        {
            // Cleared first so URLs from an earlier failed attempt are not sent twice.
            publicH5work.ImgURL.Clear();
            foreach (string img in draft.ImgURL)
            {
                // The upload returns the remote URL, and an empty or null result is treated as
                // failure.
                string imgurl = AliyunOssClient.Instance().PutObjectFromFile(img, AliyunOssClient.ResourceExtType.Images);
                if (!string.IsNullOrEmpty(imgurl))
                {
                    publicH5work.ImgURL.Add(imgurl);
                }
            }

            // Any failed photo aborts publishing: for example 3 draft photos with one failed
            // upload leave 2 URLs, 2 ≠ 3, so the overlay hides and a retry message appears.
            if (draft.ImgURL.Count != publicH5work.ImgURL.Count)
            {
                ShowTips(-1);
                UIManager.GetInstance().ShowMessageBox("图片上传失败，请重试！");
                return;
            }
        }
        // A video is optional, but if the draft has one its upload must succeed.
        if (!string.IsNullOrEmpty(draft.VideoURL))
        {
            publicH5work.VideoURL = AliyunOssClient.Instance().PutObjectFromFile(draft.VideoURL, AliyunOssClient.ResourceExtType.ShortVideo);
            if (string.IsNullOrEmpty(publicH5work.VideoURL))
            {
                ShowTips(-1);
                UIManager.GetInstance().ShowMessageBox("视频上传失败，请重试！");
                return;
            }
        }
        // The recording upload and the publish request run in a coroutine because they wait on
        // file reads and HTTP replies.
        StartCoroutine(publicShowSave(draft));

    }

    private IEnumerator publicShowSave(AddH5Work h5work)
    {
        // 草稿里有录音时先上传录音，地址由 RecvAudio 记下；读不到或上传失败就不发布
        if (!string.IsNullOrEmpty(h5work.RecordInfo.FilePath))
        {
            // Cleared before uploading so the check below only passes when RecvAudio stores a new
            // URL from this attempt.
            publicH5work.RecordInfo.FilePath = null;
            using (WWW www = new WWW("file:///" + h5work.RecordInfo.FilePath))
            {
                yield return www;
                if (www.error == null)
                {
                    List<KeyValuePair<string, object>> postAudio = new List<KeyValuePair<string, object>>();
                    postAudio.Add(new KeyValuePair<string, object>("File", www.bytes));
                    // Sent as a .wav upload under the key File; the coroutine waits until
                    // RecvAudio has handled the reply.
                    yield return StartCoroutine(HTTPClient.GetInstance().SendMessageByDic(HTTPApiID.HTTPApiID_UploadFile, postAudio, RecvAudio, true, ".wav"));
                }
            }
            if (string.IsNullOrEmpty(publicH5work.RecordInfo.FilePath))
            {
                ShowTips(-1);
                UIManager.GetInstance().ShowMessageBox("录音上传失败，请重试！");
                yield break;
            }
        }
        // Builds the request from publicH5work, so remote URLs are sent rather than the draft's
        // local paths.
        PublicH5Work mess = new PublicH5Work();
        mess.CourseId = publicH5work.WorkCourse.Id;
        mess.InfantId = publicH5work.InfantId;

        mess.VideoURL = publicH5work.VideoURL;
        mess.AudioURL = publicH5work.RecordInfo.FilePath;
        if (publicH5work.ImgURL.Count > 0)
        {
            // Photo URLs are sent as one string joined by "|", for example "a.jpg" and "b.jpg"
            // become "a.jpg|b.jpg".
            mess.ImgURL = String.Join("|", publicH5work.ImgURL.ToArray());
        }
        mess.Name = publicH5work.Name;
        mess.Describ = publicH5work.Describ;
        // Adding string.Empty turns the ids into their string form for the request.
        mess.MusicId = publicH5work.MusicId + string.Empty;
        mess.TemplateId = publicH5work.TemplateId + string.Empty;
        mess.CreativeTheme = publicH5work.CreativeTheme.Id;

        yield return StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_PublicH5Work, mess, RecvPublic));
    }


    /// <summary>
    /// Sets the recording URL only when Message is "OK" and FileUrl is not empty. An "OK" reply
    /// without a URL leaves the path empty, so publishShowSave still reports failure, while other
    /// replies also show a short toast.
    /// </summary>
    private void RecvAudio(JSONNode N)
    {
        string Message = N["Message"];
        if (Message == "OK")
        {
            string audioUrl = N["Data"]["FileUrl"];
            if (!string.IsNullOrEmpty(audioUrl))
            {
                publicH5work.RecordInfo.FilePath = audioUrl;
            }
        }
        else
        {
            Toast toast = Toast.GetInstance("上传失败");
            toast.DisplayUnityToast("Canvas", 3f, string.Empty, -400);
        }
    }

    /// <summary>
    /// 上传图片的接收反馈
    /// <2016年5月9日 11:18:16>
    /// </summary>
    /// <param name="N"></param>
    private void RecvImages(JSONNode N)
    {
        // Accepts both reply shapes: a single Data object with FileUrl, or a Data array of items,
        // each with its own FileUrl. Empty URLs are skipped.
        string Message = N["Message"];
        if (Message == "OK")
        {
            string fileUrl = N["Data"]["FileUrl"];
            if (!string.IsNullOrEmpty(fileUrl))
            {
                publicH5work.ImgURL.Add(fileUrl);
            }
            else
            {
                for (int count = N["Data"].Count, i = 0; i < count; i++)
                {
                    JSONNode items = N["Data"][i];
                    string fileUrl2 = items["FileUrl"];
                    if (!string.IsNullOrEmpty(fileUrl2))
                    {
                        publicH5work.ImgURL.Add(fileUrl2);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 发布创客秀的接收反馈
    /// <2016年5月9日 11:18:16>
    /// </summary>
    /// <param name="N"></param>
    private void RecvPublic(JSONNode N)
    {
        // On "OK" the work's id, thumbnail, description and name are read from Data, the published
        // flag is set, and the draft is cleared so the published content does not come back on the
        // next visit.
        string Message = N["Message"];
        if (Message == "OK")
        {
            string workId = N["Data"]["Id"];
            thumb = N["Data"]["Thumb"];
            description = N["Data"]["Describ"];
            workName = N["Data"]["Name"];
            Debug.Log("SaveH5Work OK:" + workId);

            isPublic = true;
            H5WorkManager.GetInstance(false).ClearDraft();


            ShowTips(1);
            // The success tip stays for one second before the preview opens for the new work id
            // and the overlay hides.
            StartCoroutine(GameUtility.DelayToInvokeDo(() => {
                DoView(GameUtility.ToInt(workId));
                ShowTips(-1);
            }, 1f));
        }
        else
        {
            // On failure the overlay hides and the draft stays, since ClearDraft is only called on
            // success.
            ShowTips(-1);
            UIManager.GetInstance().ShowMessageBox("发布失败！");
        }
        // The publish event is tracked for both success and failure replies.
        EventAnalyticsManager.Instance.TrackEvent(this, AppEventAnalyticsId.PublicShow, string.Empty);
    }

    /// <summary>
    /// Reads each (kind, path) pair's file as bytes, one at a time. Unreadable files are logged and
    /// skipped, so uploadList can hold fewer entries than the input.
    /// </summary>
    private IEnumerator LoadUploadFile(List<KeyValuePair<int, string>> uploadPathList)
    {
        // A new list each run, so entries from an earlier load are dropped.
        uploadList = new List<KeyValuePair<int, byte[]>>();
        if (uploadPathList.Count > 0)
        {
            foreach (KeyValuePair<int, string> item in uploadPathList)
            {
                string path = item.Value;
                int kind = item.Key;
                path = "file:///" + path;
                WWW www = new WWW(path);
                yield return www;
                if (www.error != null)
                {
                    Debug.Log("LoadFile Error:" + www.error);
                    continue;
                }
                else
                {
                    if (www.isDone)
                    {
                        uploadList.Add(new KeyValuePair<int, byte[]>(kind, www.bytes));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes only fields that are not empty, so emptying an input does not erase text already in
    /// the draft; the draft is saved only if something was written.
    /// </summary>
    private void saveText()
    {
        bool flag = false;
        if (!string.IsNullOrEmpty(inputName.text))
        {
            H5WorkManager.GetInstance(false).h5work.Name = inputName.text;
            flag = true;
        }
        if (!string.IsNullOrEmpty(inputNote.text))
        {
            H5WorkManager.GetInstance(false).h5work.Describ = inputNote.text;
            flag = true;
        }
        if (flag)
        {
            H5WorkManager.GetInstance(false).SaveDraft();
        }
    }

    /// <summary>
    /// Picks the window the preview goes back to from the current main-menu index: 0 Home, 1 AR
    /// game menu, 2 AR, 3 activity list. Any other index falls back to the AR game menu.
    /// </summary>
    private void DoView(int id)
    {
        WindowID window = WindowID.WindowID_UIARGameMenu;
        if (GlbUIControl.CurrentMenuIndex == 0)
        {
            window = WindowID.WindowID_Home;
        }
        else if (GlbUIControl.CurrentMenuIndex == 1)
        {
            window = WindowID.WindowID_UIARGameMenu;
        }
        else if (GlbUIControl.CurrentMenuIndex == 2)
        {
            window = WindowID.WindowID_AR;
        }
        else if (GlbUIControl.CurrentMenuIndex == 3)
        {
            window = WindowID.WindowID_UIActivityList;
        }
        // The preview is shown before this window is hidden, then given the work id and the return
        // window.
        UIPreView preView = (UIPreView)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIPreView);
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIPublicShow);
        preView.DoView(id, window, true);
    }

    /// <summary>
    /// Counts the draft as having content if the name, the description or the photo list is not
    /// empty. A draft with only a video or a theme therefore closes without asking.
    /// </summary>
    private void ConfirmSaveDraft()
    {
        bool hasContent = false;
        AddH5Work draft = H5WorkManager.GetInstance(false).h5work;
        if (!string.IsNullOrEmpty(inputName.text))
        {
            hasContent = true;
        }
        else if (!string.IsNullOrEmpty(inputNote.text))
        {
            hasContent = true;
        }
        else if (draft.ImgURL != null && draft.ImgURL.Count > 0)
        {
            hasContent = true;
        }
     
        if (hasContent)
        {
            isInConfirmState = true;
            UIManager.GetInstance().ShowMessageBox("保留此次编辑的内容吗？",
                "不保留",
                a =>
                {
                    // Discard clears the stored draft before closing; keep saves the current text
                    // through saveText before closing.
                    H5WorkManager.GetInstance(false).ClearDraft();
                    UIManager.GetInstance().CloseMessageBox(null);
                    isInConfirmState = false;
                    OnUIHide();
                }
                ,
                "保留",
                a =>
                {
                    saveText();
                    UIManager.GetInstance().CloseMessageBox(null);
                    isInConfirmState = false;
                    OnUIHide();
                }
            );
        }
        else
        {
            OnUIHide();
        }

    }

    /// <summary>
    /// 发布过程的提示动画
    /// </summary>
    private void ShowTips(int type)
    {

        // Both tip children are looked up on each call. Type 0 shows loading, 1 shows success, and
        // any other value hides the whole overlay.
        GameObject Tip_Success = GameUtility.FindDeepChild(TipObject, "Tip_Success").gameObject;
        GameObject Tip_Loading = GameUtility.FindDeepChild(TipObject, "Tip_Loading").gameObject;
        if (type == 0)
        {
            Tip_Loading.SetActive(true);
            Tip_Success.SetActive(false);
            TipObject.SetActive(true);
        }
        else if (type == 1)
        {
            Tip_Success.SetActive(true);
            Tip_Loading.SetActive(false);
            TipObject.SetActive(true);
        }
        else
        {
            TipObject.SetActive(false);
        }
    }

    /// <summary>
    /// Logs where the swipe happened, what sent it and its details, and closes on a right swipe.
    /// </summary>
    private void OnSwipe(SwipeGesture gesture)
    {
        Debug.Log("SwipeGesture gesture detected at " + gesture.Position + ". It was sent by " + gesture.Recognizer.name);
        Vector2 move = gesture.Move;
        float velocity = gesture.Velocity;
        FingerGestures.SwipeDirection direction = gesture.Direction;
        Debug.Log("OnSwipe,move=" + move + ",velocity=" + velocity + ",direction=" + direction);
        // A right swipe calls OnUIHide directly, so it closes without the keep/discard prompt.
        if (direction == FingerGestures.SwipeDirection.Right)
        {
            OnUIHide();
        }
    }
}
