/*
 * Builds a scrollable course map for one course level. LoadCourseCard picks the first level
 * flagged true in the saved display state, clears the old items, starts six background-image
 * downloads and the level audio, then asks ClassRoomManager for the course list and hands it to
 * CreateItem. CreateItem places up to sixteen item prefabs at fixed grid positions, scrolls to the
 * item flagged as last viewed, and then either opens the unlock panel or shows the map guide. The
 * unlock panel sends a typed code to the server through OnClick or UnLockCourseByCode, and a
 * successful reply on either path reloads the whole map. courseLevel and CourseId are the shared
 * state these requests read.
 */
using Aliyun.OSS.Util;
using Assets.Scripts.UIModule;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PriveRia;

public class UIGameMap : UIBaseWindow
{
    /// <summary>
    /// Parent of the course items and of the six background images; ClearAllItem and CreateItem
    /// both work on its children.
    /// </summary>
    [HideInInspector]
    public GameObject GameMap_Grid;

    /// <summary>
    /// Marker shown only when no listed course is flagged as last viewed; CreateItem switches it
    /// after placing the items.
    /// </summary>
    [HideInInspector]
    public GameObject GameMap_Grid_MonkeyStart;

    private Scrollbar GameMap_Scorllbar;
    private Image BackgroundImage;
    private GameObject unlockPanel;
    /// <summary>
    /// Prefab path chosen by level in CreateItem; a level outside 1 to 6 leaves whatever path an
    /// earlier call stored here.
    /// </summary>
    private string prefabPathLoaded;
    /// <summary>
    /// Set by LoadCourseCard and read by UnLockCourseByCode, so a code request targets the level
    /// currently shown.
    /// </summary>
    [HideInInspector]
    public int courseLevel;

    private RawImage BgRawImage1;
    private RawImage BgRawImage2;
    private RawImage BgRawImage3;
    private RawImage BgRawImage4;
    private RawImage BgRawImage5;
    private RawImage BgRawImage6;

    /// <summary>
    /// Local positions of the item slots in list order, each lower on the map than the one before;
    /// CreateItem caps the item count at the sixteen entries here so every slot index stays in
    /// range.
    /// </summary>
    private List<Vector3> itemPositions = new List<Vector3>() {
        new Vector3(-50,-279),
        new Vector3(93,-719),
        new Vector3(0,-1201),
        new Vector3(314,-1581),
        new Vector3(122,-1928),  //第5关
        new Vector3(26,-2465),
        new Vector3(163,-2922),
        new Vector3(-24,-3431),
        new Vector3(127,-3936),    //第10关
        new Vector3(-94,-4411),
        new Vector3(127,-4887),
        new Vector3(0,-5406),
        new Vector3(163,-5859),    //第15关
        new Vector3(-24,-6311),
        new Vector3(127,-6825),
        new Vector3(0,-7336),
    };

    /// <summary>
    /// Looks up all widgets once; the six background images are searched under the grid rather than
    /// the whole window.
    /// </summary>
    void Awake()
    {
        //添加事件绑定
        BtnOnClick("UIGameMap_BackBtn", OnClick);
        BtnOnClick("UIGameMap_UnlockBtn", OnClick);
        BtnOnClick("UIGameMap_CloseBtn", OnClick);
        BtnOnClick("UIGameMap_CancelBtn", OnClick);
        BackgroundImage = GameUtility.FindDeepChild<Image>(gameObject, "UIGameMap_BgImage");
        GameMap_Grid = GameUtility.FindDeepChild(gameObject, "UIGameMap_Grid").gameObject;
        GameMap_Grid_MonkeyStart = GameUtility.FindDeepChild(gameObject, "MonkeyStart").gameObject;
        GameMap_Scorllbar = GameUtility.FindDeepChild<Scrollbar>(gameObject, "Scrollbar Vertical");
        unlockPanel = GameUtility.FindDeepChild(gameObject, "UIGameMap_UnlockPanel").gameObject;

        BgRawImage1 = GameUtility.FindDeepChild<RawImage>(GameMap_Grid, "UIGameMap_BgRawImage1");
        BgRawImage2 = GameUtility.FindDeepChild<RawImage>(GameMap_Grid, "UIGameMap_BgRawImage2");
        BgRawImage3 = GameUtility.FindDeepChild<RawImage>(GameMap_Grid, "UIGameMap_BgRawImage3");
        BgRawImage4 = GameUtility.FindDeepChild<RawImage>(GameMap_Grid, "UIGameMap_BgRawImage4");
        BgRawImage5 = GameUtility.FindDeepChild<RawImage>(GameMap_Grid, "UIGameMap_BgRawImage5");
        BgRawImage6 = GameUtility.FindDeepChild<RawImage>(GameMap_Grid, "UIGameMap_BgRawImage6");
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public override void OnUIHide()
    {
        base.OnUIHide();
    }

    /// <summary>
    /// Shared handler for the four buttons bound in Awake, told apart by the clicked object's name.
    /// </summary>
    private void OnClick(GameObject go)
    {
        if (go.name == "UIGameMap_BackBtn")
        {
            //返回APP主菜单页面，跳出游戏地图界面
            BgAudioManager.getInstance().StopPlayAudio();
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIGameMap);
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIHomeMenu);
        }
        else if (go.name == "UIGameMap_UnlockBtn")
        {
            // The course id comes from showunlock; if that was never called, the field still holds
            // 0.
            ScanCourseCard msg = new ScanCourseCard();
            msg.InfantId = ConfigManager.GetInstance().obj.InfantId;
            msg.CourseCode = GameUtility.FindDeepChild(unlockPanel, "UIGameMap_InputField").gameObject.GetComponent<InputField>().text;
            msg.CourseId = CourseId;
            StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_ScanCourseCard, msg, RectPostMsg, true, string.Empty));
        }
        else if (go.name == "UIGameMap_CloseBtn" || go.name == "UIGameMap_CancelBtn")
        {
            // Both the InputField and the NativeEditBox on the same object are cleared, so the
            // next opening of the panel starts empty in either.
            var inputGo = GameUtility.FindDeepChild(gameObject, "UIGameMap_InputField");
            var text = inputGo.GetComponent<InputField>();
            text.text = string.Empty;
            inputGo.GetComponent<NativeEditBox>().text = string.Empty;

            unlockPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Success is recognised only by the exact Message text "OK"; any other reply shows the
    /// invalid-code toast and leaves the panel open.
    /// </summary>
    void RectPostMsg(SimpleJSON.JSONNode N)
    {
        Debug.LogError(N);
        string temp = N["Message"];
        if (temp == "OK")
        {
            unlockPanel.SetActive(false);
            Debug.Log(courseLevel + "~");
            LoadCourseCard();
            GameUtility.FindDeepChild(unlockPanel, "UIGameMap_InputField").gameObject.GetComponent<InputField>().text = string.Empty;
        }
        else
        {
            Toast toast = Toast.GetInstance("请输入正确的课程兑换码");
            toast.DisplayUnityToast("Canvas", 3);
        }
    }

    /// <summary>
    /// 动态创建课程游戏列表
    /// </summary>
    public void LoadCourseCard()
    {
        GC.Collect();
        // Old items go first; Destroy takes effect at the end of the frame, and the new items are
        // only created when the LoadList coroutine calls back.
        ClearAllItem();
        // FirstOrDefault takes the first true entry in the dictionary's enumeration order; with no
        // true entry the default pair gives level 0, which gets no level-specific prefab path and
        // an empty panel title.
        courseLevel = ConfigManager.GetInstance().LevelDisplayState.FirstOrDefault(x => x.Value == true).Key;
        ClassRoomManager.GetInstance().CurrCourseType = 0;
        ClassRoomManager.GetInstance().CurrCourseLevel = courseLevel;
        setMapBgImage(courseLevel);
        PlayBgAudioByCourseLevel(courseLevel);
        // CreateItem runs from this callback, so the items appear only after LoadList delivers the
        // course dictionary.
        StartCoroutine(ClassRoomManager.GetInstance().LoadList(this, courseLevel, 0, courseInfos =>
        {
            CreateItem(courseLevel, courseInfos);
        }));
    }

    /// <summary>
    /// 加载普通课程
    /// </summary>
    /// <param name="courseLevel"></param>
    public void CreateItem(int courseLevel, Dictionary<int, CourseInfo> courseDatas)
    {
        int count = courseDatas.Count;
        if (count > 0)
        {
            List<CourseInfo> data = courseDatas.Values.ToList<CourseInfo>();
            bool IsSetScrollbar = false;
            bool NoSaveCourse = false;
            // Only the last sixteen courses are kept to match itemPositions; for 20 courses,
            // Skip(4) drops the first four and the loop runs over 16.
            if (count > 16)
            {
                data = courseDatas.Values.Skip(count - 16).ToList<CourseInfo>();
                count = 16;
            }
            if (courseLevel == 1 || courseLevel == 2)
            {
                prefabPathLoaded = UIResourceDefine.UIPrefabPath + "CourseGameItem1";
            }
            else if (courseLevel == 3)
            {
                prefabPathLoaded = UIResourceDefine.UIPrefabPath + "CourseGameItem3";
            }
            else if (courseLevel == 4)
            {
                prefabPathLoaded = UIResourceDefine.UIPrefabPath + "CourseGameItem4";
            }
            else if (courseLevel == 5)
            {
                prefabPathLoaded = UIResourceDefine.UIPrefabPath + "CourseGameItem5";
            }
            else if (courseLevel == 6)
            {
                prefabPathLoaded = UIResourceDefine.UIPrefabPath + "CourseGameItem6";
            }
            GameObject loadObject = Resources.Load<GameObject>(prefabPathLoaded);
            for (int i = 0; i < count; i++)
            {
                var course = data[i];
                int courseId = GameUtility.ToInt(course.Id);
                // A course counts as unlocked here when CourseLastView is 1; the flag is passed to
                // the item and also drives the scroll position.
                bool isUnLock = (course.CourseLastView == 1);
                if (isUnLock)
                {
                    IsSetScrollbar = true;
                    int index = i;
                    // The slot is adjusted before turning it into a scroll fraction: slots 0 to 2
                    // keep the bar at 1, slots 3 to 7 use i-1 and later slots i+1. For i = 5 the
                    // index is 4, 4/16 = 0.25 and the bar becomes 0.75; for i = 10 it is 11/16,
                    // giving 0.3125. If several courses match, the last one sets the bar.
                    if (i < 3)
                    {
                        index = 0;
                    }
                    else if (i < 8)
                    {
                        index = i - 1;
                    }
                    else
                    {
                        index = i + 1;
                    }
                    float val = ((float)index / 16.0f);
                    GameMap_Scorllbar.value = 1 - val;
                }
                // One course with IsSaveH5Work of 0 or 1 is enough to skip the unlock panel and
                // show the guide instead; the panel opens only when every course has some other
                // value.
                if (course.IsSaveH5Work == 1 || course.IsSaveH5Work == 0)
                {
                    NoSaveCourse = true;
                }
                Vector3 itemPosition = itemPositions[i];
                // Each item is created at the origin and then reparented; scale and localPosition
                // are set after SetParent so the item sits at its slot in grid coordinates.
                GameObject go = Instantiate(loadObject, Vector3.zero, Quaternion.identity);
                go.name = "CourseGameItem_" + course.Id;
                var component = go.GetComponent<CourseGameItem>();
                component.InitGameItem(this, i, courseId, courseLevel, course.IsSaveH5Work, isUnLock, course.CourseComplete1, course.CourseComplete2, course.CourseComplete3, course.Title);
                go.transform.SetParent(GameMap_Grid.transform);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = itemPosition;
            }
            if (IsSetScrollbar)
            {
                GameMap_Grid_MonkeyStart.SetActive(false);
            }
            else
            {
                GameMap_Grid_MonkeyStart.SetActive(true);
            }
            if (!NoSaveCourse)
            {
                // The panel title names the level; levels other than 1 to 6 get an empty title.
                var title = GameUtility.FindDeepChild<Text>(unlockPanel, "UIGameMap_Title");
                if (courseLevel == 1)
                {
                    title.text = "【创客启蒙1】";
                }
                else if (courseLevel == 2)
                {
                    title.text = "【创客启蒙2】";

                }
                else if (courseLevel == 3)
                {
                    title.text = "【头脑风暴1】";
                }
                else if (courseLevel == 4)
                {
                    title.text = "【头脑风暴2】";
                }
                else if (courseLevel == 5)
                {
                    title.text = "【优选思维1】";
                }
                else if (courseLevel == 6)
                {
                    title.text = "【优选思维2】";
                }
                else
                {
                    title.text = string.Empty;
                }
                unlockPanel.SetActive(true);
            }
            else
            {
                GuidelinesManager.Instance.ShowGuide(this, AppGuidePagesId.GameMap);
            }
        }
        else
        {
            // An empty course dictionary creates nothing and shows the not-yet-open toast, leaving
            // the grid cleared.
            Toast toast = Toast.GetInstance("该课程暂未开放！");
            toast.DisplayUnityToast("Canvas", 3);
        }

    }

    /// <summary>
    /// 通过兑换码解锁该课程
    /// </summary>
    public void UnLockCourseByCode()
    {

        // Blank input stops early with a toast; otherwise the code is trimmed and lower-cased, so
        // " AB12 " is sent as "ab12".
        var inputGo = GameUtility.FindDeepChild(gameObject, "UIGameMap_InputField");
        var inputText = inputGo.GetComponent<InputField>();
        string code = inputText.text;
        if (string.IsNullOrEmpty(code))
        {
            Toast toast = Toast.GetInstance("请输入正确的课程兑换码");
            toast.DisplayUnityToast("Canvas", 3);
            return;
        }

        code = code.Trim().ToLower();
        int infantId = GameUtility.ToInt(ConfigManager.GetInstance().obj.InfantId);

        ScanCourseClassifyCardParam param = new ScanCourseClassifyCardParam();
        param.InfantId = infantId;
        param.ScanCode = code;
        // The request carries the current courseLevel with course type 0, the same type
        // LoadCourseCard sets on ClassRoomManager.
        param.CourseType = 0;
        param.CourseLevel = courseLevel;
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_ScanCourseClassifyCard, param, (SimpleJSON.JSONNode N) =>
        {
            // ReturnCode 1 hides the panel, reloads the map and clears both input components; any
            // other code shows the server's Message as a toast.
            int rc = N["ReturnCode"].AsInt;
            if (rc == 1)
            {
                unlockPanel.SetActive(false);
                LoadCourseCard();
                inputText.text = string.Empty;
                inputGo.GetComponent<NativeEditBox>().text = string.Empty;
            }
            else
            {
                string msg = N["Message"];
                Toast toast = Toast.GetInstance(msg);
                toast.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280);
            }
        }, true));

    }

    /// <summary>
    /// Starts six downloads at once, one per background slot; they finish independently and each
    /// fills its own image.
    /// </summary>
    private void setMapBgImage(int level)
    {
        StartCoroutine(setMapBgImage(level, 1, BgRawImage1));
        StartCoroutine(setMapBgImage(level, 2, BgRawImage2));
        StartCoroutine(setMapBgImage(level, 3, BgRawImage3));
        StartCoroutine(setMapBgImage(level, 4, BgRawImage4));
        StartCoroutine(setMapBgImage(level, 5, BgRawImage5));
        StartCoroutine(setMapBgImage(level, 6, BgRawImage6));
    }

  

    /// <summary>
    /// After a 3-second wait, replaces whatever is playing with the map background track; the play
    /// flag is true here, while the level clip is started with false.
    /// </summary>
    IEnumerator LoadBgMp3()
    {
        yield return new WaitForSeconds(3f);
        BgAudioManager.getInstance().StopPlayAudio();
        string audioPath = string.Format("{0}CourseResourcesFile/Sound/Course_GameMap_Bg.mp3", HTTPClient.GetInstance().OssUrl);
        BgAudioManager.getInstance().PlayNetWorkFile(audioPath, true);
    }

    /// <summary>
    /// Builds the slot URL from level and slot number, so level 3 slot 2 ends in Map3-2.png; a null
    /// texture leaves the image's previous texture in place.
    /// </summary>
    IEnumerator setMapBgImage(int level, int index, RawImage UIGameMap_BgRawImage)
    {
        string mapBgURL = string.Format("{0}CourseResourcesFile/Images/AppGameMapResources/MapBgs/portrait/Map{1}-{2}.png", HTTPClient.GetInstance().OssUrl, level, index);
        yield return StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(mapBgURL, (texture) =>
        {
            if (texture != null)
            {
                UIGameMap_BgRawImage.texture = texture;
            }
        }, null, true, "tmp_images", "my_GameMapBg_", 720));
    }

    /// <summary>
    /// 清空所有item游戏列表
    /// </summary>
    public void ClearAllItem()
    {
        // includeInactive is true, so hidden items are removed too; only objects found through a
        // CourseGameItem component are destroyed.
        var children = GameMap_Grid.GetComponentsInChildren<CourseGameItem>(true);
        for (int a = 0; a < children.Length; ++a)
        {
            GameObject go = children[a].gameObject;
            if (go != null)
            {
                GameObject.Destroy(go);
            }
        }
    }

    /// <summary>
    /// Stops the current audio, plays the clip named by the level number (level 2 gives 2.wav), and
    /// schedules LoadBgMp3 to switch to the map track three seconds later.
    /// </summary>
    private void PlayBgAudioByCourseLevel(int courseLevel)
    {
        BgAudioManager.getInstance().StopPlayAudio();
        string mp3Path = string.Format("{0}CourseResourcesFile/Sound/CourseLevel/{1}.wav", HTTPClient.GetInstance().OssUrl, courseLevel);
        BgAudioManager.getInstance().PlayNetWorkFile(mp3Path, false);
        StartCoroutine(LoadBgMp3());
    }

    /// <summary>
    /// Every showing rebuilds the map from the current saved level state.
    /// </summary>
    public override void OnUIShow()
    {
        LoadCourseCard();
    }
    private int CourseId;
    /// <summary>
    /// Stores the course id that the unlock button later sends, then opens the panel.
    /// </summary>
    public void showunlock(int CourseId)
    {
        this.CourseId = CourseId;
        unlockPanel.SetActive(true);
    }
}
