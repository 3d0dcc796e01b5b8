/*
 * Shows the story list for the level chosen in the picker. Awake reads CurrCourseLevel from
 * ClassRoomManager, switches to portrait, activates the scroll view named after that level and
 * loads the title and background sprites from Resources. Start asks ClassRoomManager.LoadList for
 * the level's courses, places one level-specific content prefab per course in the grid, and
 * resizes the grid and its viewport to fit rows of three. showUnlock stores a course id and opens
 * the unlock panel; the unlock button posts the typed code with that id, and on "OK" the list is
 * rebuilt.
 */
using UnityEngine;
using PriveRia;
using Assets.Scripts.UIModule;
using System.Linq;
using UnityEngine.UI;

/*
 * @file 绘本故事界面
 */
public class UIChildrensStory : UIBaseWindow
{
    private GameObject UIChildrensStory_Grid;
    private RectTransform UIChildrensStory_Grid_Rect;
    private RectTransform UIChildrensStory_ViewGrid_Rect;
    /// <summary>
    /// The level is read once in Awake, so later changes to ClassRoomManager do not affect an open
    /// window.
    /// </summary>
    private int courseLevel;

    private Image levelImage;
    private Image topBgImage;

    GameObject unlockGameObject;


    void Awake()
    {

        Screen.orientation = ScreenOrientation.Portrait;
        unlockGameObject = GameUtility.FindDeepChild(this.gameObject, "UIGameMap_UnlockPanel").gameObject;

        courseLevel = ClassRoomManager.GetInstance().CurrCourseLevel;
        BtnOnClick("UIChildrensStory_BackBtn", OnClick);
        BtnOnClick("UIGameMap_CloseBtn", OnClick);
        BtnOnClick("UIGameMap_CancelBtn", OnClick);
        BtnOnClick("UIGameMap_UnlockBtn", OnClick);

        // Each level has its own scroll view, for example level 2 →
        // "UIChildrensStory_ScrollView2". The grid and viewport are looked up inside it.
        GameObject ScrollView = GameUtility.FindDeepChild(gameObject, "UIChildrensStory_ScrollView" + courseLevel).gameObject;

        ScrollView.SetActive(true);
        UIChildrensStory_Grid = GameUtility.FindDeepChild(ScrollView, "UIChildrensStory_Grid").gameObject;
        UIChildrensStory_Grid_Rect = UIChildrensStory_Grid.GetComponent<RectTransform>();
        UIChildrensStory_ViewGrid_Rect = GameUtility.FindDeepChild<RectTransform>(ScrollView, "UIChildrensStory_ViewGrid");

        levelImage = GameUtility.FindDeepChild<Image>(this.gameObject, "UIChildrensStory_LevelImage");
        topBgImage = GameUtility.FindDeepChild<Image>(this.gameObject, "UIChildrensStory_TopBgImage");

        levelImage.sprite = Resources.Load(string.Format("ChildrensStory/level{0}/storyTitleLevel", courseLevel), typeof(Sprite)) as Sprite;
        // Pairs of levels share a background: an even level uses the odd level before it, so
        // levels 1 and 2 both load level1/storyBg, and levels 3 and 4 load level3/storyBg.
        topBgImage.sprite = Resources.Load(string.Format("ChildrensStory/level{0}/storyBg", courseLevel % 2 == 0 ? (courseLevel - 1) : courseLevel), typeof(Sprite)) as Sprite;

    }
    // Use this for initialization
    void Start()
    {
        LoadChildrensStory();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// The checks are separate ifs rather than else-if, but the names are distinct, so at most one
    /// branch runs per click.
    /// </summary>
    void OnClick(GameObject go)
    {
        if (go.name == "UIChildrensStory_BackBtn")
        {
            OnUIHide();

        }
        if (go.name == "UIGameMap_CloseBtn" || go.name == "UIGameMap_CancelBtn")
        {
            unlockGameObject.SetActive(false);
        }
        if (go.name == "UIGameMap_UnlockBtn")
        {
            ScanCourseCard data = new ScanCourseCard();
            data.InfantId = ConfigManager.GetInstance().obj.InfantId;
            data.CourseCode = GameUtility.FindDeepChild(unlockGameObject, "UIGameMap_InputField").gameObject.GetComponent<InputField>().text;
            // This is the id from the last showUnlock call, or 0 if it hasn't been called yet.
            data.CourseId = CourseId;
            StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_ScanCourseCard, data, RectPostMsg, true, "", null, API_VER.VER_11));
        }

    }

    /// <summary>
    /// Success is judged by Message == "OK" rather than by a return code. The input is cleared
    /// either way; on success the panel closes and the list is reloaded so it shows the new unlock
    /// state.
    /// </summary>
    private void RectPostMsg(SimpleJSON.JSONNode N)
    {
        Debug.LogError(N);
        var message = (string)N["Message"];
        if (message == "OK")
        {
            unlockGameObject.SetActive(false);
            GameUtility.FindDeepChild(unlockGameObject, "UIGameMap_InputField").gameObject.GetComponent<InputField>().text = string.Empty;
            LoadChildrensStory();
        }
        else
        {
            GameUtility.FindDeepChild(unlockGameObject, "UIGameMap_InputField").gameObject.GetComponent<InputField>().text = string.Empty;
            var toast = Toast.GetInstance("请输入正确的课程兑换码");
            toast.DisplayUnityToast("Canvas", 3f, "", -400);
        }

    }
    /*
     * @brief 请求当前的绘本列表
     */
    void LoadChildrensStory()
    {
        // Destroy takes effect at the end of the frame, so old items have left the grid before the
        // reply's items are counted, provided the reply arrives in a later frame.
        ClearAllItem();
        StartCoroutine(ClassRoomManager.GetInstance().LoadList(this, courseLevel, 1, (data) =>
        {
            var count = data.Count;
            var items = data.Values.ToList();
            for (int i = 0; i < count; i++)
            {
                var courseItem = items[i];
                AddChildrensStoryItem(i, courseItem);
            }
            //设置滚动条的scrollbar
            int lineNum = (UIChildrensStory_Grid.transform.childCount + 2) / 3;
            // Rows are items/3 rounded up through (n+2)/3, and each row is 360 + 70 = 430 units.
            // For example, 7 items → 3 rows → 1290 high. The viewport grows by the same
            // difference, so a grid that was 800 high adds 490 to the viewport.
            var GridOriginSize = UIChildrensStory_Grid_Rect.sizeDelta;
            float newHeight = lineNum * (360 + 70);
            float disH = newHeight - GridOriginSize.y;
            UIChildrensStory_Grid_Rect.sizeDelta = new Vector2(GridOriginSize.x, newHeight);
            var childSize = UIChildrensStory_ViewGrid_Rect.sizeDelta;
            UIChildrensStory_ViewGrid_Rect.sizeDelta = new Vector2(childSize.x, childSize.y + disH);
        }, false, API_VER.VER_11));
    }

    //添加绘本的item（预设体样式包括 名称 封面 未购买之前存在解锁按钮）
    void AddChildrensStoryItem(int index, CourseInfo courseItem)
    {
        // The prefab name ends with the level, for example level 1 → "UIChildrensStory_Content1".
        string path = UIResourceDefine.UIPrefabPath + "UIChildrensStory_Content" + courseLevel;
        GameObject prefab = Resources.Load<GameObject>(path);//加载预设体
        GameObject obj = GameObject.Instantiate<GameObject>(prefab, Vector3.zero, Quaternion.identity);//生成预设体
        obj.name = "UIChildrensStory_Content_" + courseItem.Id;
        //然后是item的设置部分~~~
        UIChildrensStory_Content item = obj.GetComponent<UIChildrensStory_Content>();
        var courseId = GameUtility.ToInt(courseItem.Id, 0);


        // The item is initialised before it is parented; the scale is reset afterwards because
        // SetParent keeps the world scale.
        item.InitItem(this.UIChildrensStory_Grid, index, courseId, courseItem.Title, courseItem.Thumb, courseItem.IsSaveH5Work);
        obj.transform.SetParent(UIChildrensStory_Grid.transform);
        obj.transform.localScale = Vector3.one;
    }
    public void ClearAllItem()
    {
        // Destroy is deferred, so childCount and the indices stay valid while this loop runs.
        for (int i = 0; i < UIChildrensStory_Grid.transform.childCount; i++)
        {
            GameObject go = UIChildrensStory_Grid.transform.GetChild(i).gameObject;
            GameObject.Destroy(go);
        }
    }

    public override void OnUIShow()
    {

    }

    /// <summary>
    /// Shows the picker before hiding this window.
    /// </summary>
    public override void OnUIHide()
    {
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIChildrenDraw);
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIChildrensStory);
    }

    private int CourseId;
    /// <summary>
    /// Remembers which course the next unlock request is for, then opens the panel.
    /// </summary>
    public void showUnlock(int CourseId)
    {
        this.CourseId = CourseId;
        unlockGameObject.SetActive(true);
    }
}
