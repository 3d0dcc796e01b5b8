/*
 * A portrait window listing H5 drawing games. Start clears the grid and requests the list from the
 * server. Each entry in the reply's Data array becomes an instantiated UIChildrensStory_H5_Content
 * prefab under the grid. With fewer than three entries the grid is moved to y = -580. The back
 * button calls OnUIHide, which shows the children-draw window and hides this one.
 */
using UnityEngine;


using PriveRia;
using PriveRia.BASE64;
using PriveRia.BASE64.Decode;
using PriveRia.BASE64.Encode;

using SimpleJSON;
using LitJson;

public class UIChildrensStory_H5 : UIBaseWindow
{
    public GameObject UIChildrensStory_Grid;
    public RectTransform UIChildrensStory_Grid_Rect;
    public RectTransform UIChildrensStory_ViewGrid_Rect;
    public int drawLevel;

    void Awake()
    {
        // Forces portrait orientation as soon as the window object is created.
        Screen.orientation = ScreenOrientation.Portrait;

        BtnOnClick("UIChildrensStory_H5_BackBtn", new BtnHandler(OnClick));

        this.UIChildrensStory_Grid = GameUtility.FindDeepChild(gameObject, "UIChildrensStory_H5_Grid").gameObject;

        this.UIChildrensStory_Grid_Rect = this.UIChildrensStory_Grid.GetComponent<RectTransform>();
        this.UIChildrensStory_ViewGrid_Rect = GameUtility.FindDeepChild<RectTransform>(gameObject, "UIChildrensStory_H5_ViewGrid");
    }

    void Start()
    {
        // Clearing runs before the request, so children from an earlier showing are queued for
        // destruction before new ones are added.
        this.ClearAllItem();
        this.LoadChildrensStory(4);
    }

    void Update()
    {
    }

    void OnClick(GameObject go)
    {
        if (go.name == "UIChildrensStory_H5_BackBtn")
        {
            this.OnUIHide();
        }
    }

    #region 加载儿童故事
    void LoadChildrensStory(int level)
    {
        // The request is sent with no arguments. A parse failure only logs a message, so the grid
        // stays empty.
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_GetCourseDrawH5List, null, RectStoryListMsg, false, string.Empty, (n) =>
            {
                Debug.Log("Fail parser");
            }, API_VER.VER_11));
    }

    void RectStoryListMsg(JSONNode N)
    {
        string msg = N["Message"];
        // Only a Message of "OK" is handled; any other reply adds no items.
        if (msg == "OK")
        {
            int nCount = N["Data"].Count;
            for (int i = 0; i < nCount; ++i)
            {
                int courseId = N["Data"][i]["CourseId"].AsInt;
                string title_String = N["Data"][i]["Title"];
                string gameUrl_String = N["Data"][i]["GameUrl"];
                string thumb_String = N["Data"][i]["Thumb"];

                this.AddChildrensStoryItem(courseId, title_String, gameUrl_String, thumb_String);
            }

            // With fewer than three games the grid's local y is set to -580, keeping x and z.
            if (nCount < 3)
            {
                Vector3 tmpPos = this.UIChildrensStory_Grid.transform.localPosition;
                this.UIChildrensStory_Grid.transform.localPosition = new Vector3(tmpPos.x, -580, tmpPos.z);
            }
        }
    }

    void AddChildrensStoryItem(int CourseId, string Title, string GameUrl, string Thumb)
    {
        string s = UIResourceDefine.UIPrefabPath + "UIChildrensStory_H5_Content";

        // The prefab is loaded from Resources by path on every call, once per list entry.
        Object prefab = Resources.Load<GameObject>(s);
        GameObject go = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
        UIChildrensStory_H5_Content item_go_Scripts = go.GetComponent<UIChildrensStory_H5_Content>();
        item_go_Scripts.InitItem(CourseId, Title, GameUrl, Thumb);
        // Parented after InitItem. SetParent keeps the world transform by default, so localScale
        // is reset to one afterwards.
        go.transform.SetParent(this.UIChildrensStory_Grid.transform);
        go.transform.localScale = Vector3.one;
    }
    #endregion

    /// <summary>
    /// 清除所有显示信息 .!
    /// </summary>
    public void ClearAllItem()
    {
        // Destroy is deferred to the end of the frame, so childCount does not shrink during the
        // loop and each child is visited once.
        for (int index = 0; index < this.UIChildrensStory_Grid.transform.childCount; ++index)
        {
            GameObject child = this.UIChildrensStory_Grid.transform.GetChild(index).gameObject;
            Destroy(child);
        }
    }

    public override void OnUIShow()
    {
    }

    public override void OnUIHide()
    {
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIChildrenDraw);
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIChildrensStory_H5);
    }
}
