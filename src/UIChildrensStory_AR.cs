/*
 * Lists the AR picture books. On Start it clears the grid and posts GetCourseDrawArList with the
 * child's InfantId. For each entry in the reply's Data it instantiates one
 * UIChildrensStory_AR_Content from a single prefab, passing the entry's id, title, thumbnail,
 * unlock flag and level. The grid and its viewport are then resized to fit rows of three. Back
 * shows UIChildrenDraw and hides this window.
 */
using UnityEngine;
using PriveRia;
using DG.Tweening;
using SimpleJSON;

/*
 * @file AR绘本详情页
 */
public class UIChildrensStory_AR : UIBaseWindow
{
    /// <summary>
    /// Awake fills these by name lookup, replacing whatever the inspector held.
    /// </summary>
    public GameObject UIChildrensStory_Grid;
    public RectTransform UIChildrensStory_Grid_Rect;
    public RectTransform UIChildrensStory_ViewGrid_Rect;





    public int drawLevel = 0;//课程的等级
    void Awake()
    {
        UIChildrensStory_Grid = GameUtility.FindDeepChild(this.gameObject, "UIChildrensStory_AR_Grid").gameObject;
        UIChildrensStory_Grid_Rect = UIChildrensStory_Grid.GetComponent<RectTransform>();
        UIChildrensStory_ViewGrid_Rect = GameUtility.FindDeepChild<RectTransform>(this.gameObject, "UIChildrensStory_AR_ViewGrid");
        BtnOnClick("UIChildrensStory_AR_BackBtn", OnClick);
    }
    // Use this for initialization
    void Start()
    {
        ClearAllItem();
        LoadChildrensStory();
    }

    // Update is called once per frame
    void Update()
    {

    }


    void OnClick(GameObject go)
    {
        if (go.name == "UIChildrensStory_AR_BackBtn")
        {
            OnUIHide();
        }

    }
    /*
     * @brief 请求当前的绘本列表
     */
    void LoadChildrensStory()
    {
        GetCourseDrawArList postMsg = new GetCourseDrawArList();
        postMsg.InfantId = ConfigManager.GetInstance().obj.InfantId;
        // The failure callback only writes a log line; the user sees no message.
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_GetCourseDrawArList, postMsg, RectStoryListMsg, false, "", (n) =>
       {
           Debug.Log("Fail parser");
       }, API_VER.VER_11));
    }

    void RectStoryListMsg(SimpleJSON.JSONNode N)
    {
        var message = (string)N["Message"];
        // Any Message other than "OK" leaves the grid empty, with no toast.
        if (message == "OK")
        {
            int count = N["Data"].Count;

            for (int idx = 0; idx < count; ++idx)
            {
                string Title = (string)N["Data"][idx]["Title"];//bookName
                string Thumb = (string)N["Data"][idx]["Thumb"];
                int CourseId = N["Data"][idx]["CourseId"].AsInt;
                int CourseLevel = N["Data"][idx]["CourseLevel"].AsInt;
                int IsUnLock = N["Data"][idx]["IsUnLock"].AsInt;

                AddChildrensStoryItem(CourseId, Title, Thumb, IsUnLock, CourseLevel);

            }
            //设置滚动条的scrollbar
            int lineNum = (UIChildrensStory_Grid.transform.childCount + 2) / 3;
            // Rows use the same ceiling-of-thirds rule, but each row is 360 + 40 = 400 units, so 5
            // items → 2 rows → 800 high. The viewport grows by however much the grid changed.
            var GridOriginSize = UIChildrensStory_Grid_Rect.sizeDelta;
            float newHeight = lineNum * (360 + 40);
            float disH = newHeight - GridOriginSize.y;
            UIChildrensStory_Grid_Rect.sizeDelta = new Vector2(GridOriginSize.x, newHeight);
            var childSize = UIChildrensStory_ViewGrid_Rect.sizeDelta;
            UIChildrensStory_ViewGrid_Rect.sizeDelta = new Vector2(childSize.x, childSize.y + disH);
        }
    }

    //添加绘本的item（预设体样式包括 名称 封面 未购买之前存在解锁按钮）
    void AddChildrensStoryItem(int CourseId, string Title, string Thumb, int IsUnLock, int CourseLevel)
    {


        // Every level shares one prefab, unlike the non-AR story window, which loads a prefab per
        // level.
        string path = UIResourceDefine.UIPrefabPath + "UIChildrensStory_AR_Content";
        GameObject prefab = Resources.Load<GameObject>(path);//加载预设体
        GameObject obj = GameObject.Instantiate<GameObject>(prefab, Vector3.zero, Quaternion.identity);//生成预设体
        //然后是item的设置部分~~~
        UIChildrensStory_AR_Content item = obj.GetComponent<UIChildrensStory_AR_Content>();
        item.InitItem(CourseId, Title, Thumb, IsUnLock, CourseLevel);
        obj.transform.SetParent(UIChildrensStory_Grid.transform);
        obj.transform.localScale = Vector3.one;
    }
    public void ClearAllItem()
    {
        // Destroy is deferred to the end of the frame, so the loop's indices stay valid while it
        // runs.
        for (int i = 0; i < UIChildrensStory_Grid.transform.childCount; i++)
        {
            GameObject go = UIChildrensStory_Grid.transform.GetChild(i).gameObject;
            GameObject.Destroy(go);
        }
    }
    public override void OnUIShow()
    {

    }

    public override void OnUIHide()
    {
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIChildrenDraw);
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIChildrensStory_AR);
    }
}
