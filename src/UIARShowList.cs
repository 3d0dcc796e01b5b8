/*
 * A paged list of AR works fetched from the server, ten per page by default, each shown as an
 * IndexWorkItem prefab in the grid; tapping one opens it in UIPreView. Start resets paging, clears
 * the grid and asks for page one. UIARShowListScrollView raises pageIndex and calls LoadList again
 * when a drag ends near the bottom, limited by pageCount from each reply. Back, or an upward swipe
 * from the left edge, goes either through the loading window to the detailed course or, by
 * default, to ARCreat, as set through SetReturnWindowId.
 */
using UnityEngine;
using UnityEngine.UI;
using PriveRia;
using UnityEngine.SceneManagement;
using System;
using SimpleJSON;
using System.Collections.Generic;
public class UIARShowList : PriveRia.UIBaseWindow
{
    [HideInInspector]
    public int pageIndex = 1;
    [HideInInspector]
    public int pageSize = 10;
    void Awake()
    {
        NavigateTitel = GameUtility.FindDeepChild<Text>(gameObject, "UIARShowList_MainText");
        // The grid's starting size is kept so its width can be reused when the height is
        // recomputed per page.
        UIARShowList_Grid_ContentSize = UIARShowList_Grid.GetComponent<RectTransform>().sizeDelta;
        BtnOnClick("UIARShowList_BackButton", OnClick);
        BtnOnClick("UIARShowList_SearchBtn", OnClick);

    }

    /// <summary>
    /// Any value other than WindowID_UIDetailedCourse sends OnUIHide to ARCreat.
    /// </summary>
    private WindowID returnWindowID = WindowID.WindowID_ARCreat;
    // Use this for initialization
    void Start()
    {
        pageIndex = 1;
        pageCount = 0;
        ClearAllItem();
        LoadList();
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnClick(GameObject go)
    {
        if (go.name == "UIARShowList_BackButton")
        {
            OnUIHide();
        }
        else if (go.name == "UIARShowList_SearchBtn")
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIGlobalSearch);
        }
    }

    public GameObject UIARShowList_Grid;
    public GameObject NoContent;

    [HideInInspector]
    public Vector2 UIARShowList_Grid_ContentSize;
    [HideInInspector]
    public string queryCourseGroup;

    [HideInInspector]
    public int pageCount;

    private bool canRefresh;


    // Request List (thumb url)
    public void LoadList()
    {
        string infantId = ConfigManager.GetInstance().obj.InfantId;
        // Without an infant id no request is sent, and the grid keeps whatever it shows.
        if (infantId == string.Empty)
        {
            return;
        }

        ArtWorkList msg = new ArtWorkList();
        msg.PageSize = pageSize;
        msg.PageIndex = pageIndex;
        msg.CourseGroups = queryCourseGroup;
        msg.InfantId = GameUtility.ToInt(infantId, 0);

        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_GetOrganH5WorkList, msg, RectListMsg, true, string.Empty, (n) =>
        {
            Debug.Log("Fail parser");
        }, API_VER.VER_11));
    }

    void RectListMsg(JSONNode N)
    {
        Debug.LogError(N);
        string msg = (string)N["Message"];
        if (msg == "OK")
        {

            // These locals hide the fields: the page number from the reply, not the pageIndex
            // field, decides whether the grid is cleared.
            int pageIndex = N["Data"]["PageIndex"].AsInt;
            int pageSize = N["Data"]["PageSize"].AsInt;
            int TotalPages = N["Data"]["TotalPages"].AsInt;
            int TotalCount = N["Data"]["TotalCount"].AsInt;

            // TotalPages becomes pageCount, the limit UIARShowListScrollView checks before asking
            // for another page.
            pageCount = TotalPages;
            if (pageIndex == 1) ClearAllItem(); //打开时调用方和 Start 各加载一次第一页
            int count = N["Data"]["Rows"].Count;
            Debug.Log("RectPostMsgOK Count:" + count);
            if (count == 0)
            {
                // An empty Rows array shows the no-content panel and leaves the grid size
                // unchanged.
                NoContent.SetActive(true);
            }
            else
            {
                NoContent.SetActive(false);

                for (int i = 0; i < count; i++)
                {
                    var v = N["Data"]["Rows"][i];
                    H5WorkListItem item = new H5WorkListItem();
                    item.Id = v["Id"].AsInt;
                    item.Thumb = v["Thumb"].Value;
                    item.Name = v["Name"].Value;
                    item.AddUser = v["AddUser"].Value;
                    item.Describ = v["Describ"].Value;
                    item.CourseTitle = v["CourseTitle"].Value;
                    item.CourseLevels = v["CourseLevels"].Value;
                    item.AddDateTime = GameUtility.ToDateOrNull(v["AddDateTime"].Value);
                    item.Avatar = v["Avatar"].Value;
                    item.OrganName = v["OrganName"].Value;
                    item.CollectionCount = v["CollectionCount"].AsInt;
                    item.LikeCount = v["LikeCount"].AsInt;
                    item.ReadCount = v["ReadCount"].AsInt;
                    item.CollectionInfantCount = v["CollectionInfantCount"].AsInt;
                    item.LikeInfantCount = v["LikeInfantCount"].AsInt;
                    item.VideoURL = v["VideoURL"].Value;
                    item.CreativeTheme = v["CreativeTheme"].Value;
                    item.IsCreativeLibrary = v["IsCreativeLibrary"].AsInt;
                    item.IsFeatured = v["IsFeatured"].AsInt;
                    AddClassItem(item);
                }

                int childCount = pageIndex == 1 ? count : UIARShowList_Grid.transform.childCount; //第一页的旧行要到帧末才销毁
                // Each work row is 920 tall: page one with 10 rows gives 9200, and once page two
                // adds 10 more the 20 children give 18400.
                UIARShowList_Grid.GetComponent<RectTransform>().sizeDelta = new Vector2(UIARShowList_Grid_ContentSize.x, childCount * 920);
            }

        }
    }

    /// <summary>
    /// Each instance gets the item data, is parented to the grid and sends its clicks to
    /// GridChildEvent.
    /// </summary>
    void AddClassItem(H5WorkListItem item)
    {
        string path = UIResourceDefine.UIPrefabPath + "IndexWorkItem";
        GameObject prefab = Resources.Load<GameObject>(path);
        GameObject obj = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);

        UIIndexWorkItem item16_9 = obj.GetComponent<UIIndexWorkItem>();

        item16_9.SetInit(item);

        obj.transform.SetParent(UIARShowList_Grid.transform);
        obj.transform.localScale = Vector3.one;
        UIEventListener.Get(obj.gameObject).onClick = GridChildEvent;
    }

    public void GridChildEvent(GameObject button)
    {
        UIIndexWorkItem item = button.GetComponent<UIIndexWorkItem>();
        // Objects without a UIIndexWorkItem are ignored.
        if (item)
        {
            int id = item.GetID();
            ShowH5(id);
        }
    }

    void ShowH5(int id)
    {
        UIPreView hwnd = (UIPreView)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIPreView);
        // Passes this window as the one UIPreView returns to.
        hwnd.DoView(id, WindowID.WindowID_UIARShowList, false, string.Empty);
    }


    private Text NavigateTitel;
    /// <summary>
    /// Text longer than six characters is cut to its first six before the fixed suffix is added, so
    /// "ABCDEFGH" becomes "ABCDEF" plus the suffix. Null or empty input leaves just the suffix.
    /// </summary>
    public void SetNavigateText(string text)
    {
        if (!string.IsNullOrEmpty(text))
        {
            if (text.Length > 6)
            {
                text = text.Substring(0, 6);
            }
        }
        text = text + "作品展示";
        NavigateTitel.text = text;
    }

    public void SetReturnWindowId(WindowID returnWin)
    {
        returnWindowID = returnWin;
    }


    public void ClearAllItem()
    {
        // Looks the grid up by name across the scene rather than through the UIARShowList_Grid
        // field.
        GameObject grid = GameObject.Find("UIARShowList_Grid");
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            GameObject obj = grid.transform.GetChild(i).gameObject;
            // Destroy is deferred to the end of the frame, so childCount stays fixed and the index
            // loop reaches every child.
            UnityEngine.Object.Destroy(obj);
        }
    }

    public override void OnUIShow()
    {
    }

    public override void OnUIHide()
    {
        // Returning to the detailed course goes through the loading window, passing landscape left
        // and 0.8f.
        if (returnWindowID == WindowID.WindowID_UIDetailedCourse)
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIARShowList);
            UILoading m_uiloading = (UILoading)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UILoading);
            m_uiloading.ShowLoading(WindowID.WindowID_UIDetailedCourse, 0.8f, ScreenOrientation.LandscapeLeft, false);
        }
        else
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIARShowList);
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_ARCreat);
        }
    }
    void OnSwipe(SwipeGesture gesture)
    {
        Vector2 move = gesture.Move;
        float velocity = gesture.Velocity;
        FingerGestures.SwipeDirection direction = gesture.Direction;
        Debug.Log("OnSwipe,move=" + move.ToString() + ",velocity=" + velocity + ",direction=" + direction.ToString());
        if (direction == FingerGestures.SwipeDirection.Down)
        {
            // Only when canRefresh is true does a downward swipe rerun Start and reload from page
            // one.
            if (canRefresh)
            {
                Start();
            }
        }
        else if (direction == FingerGestures.SwipeDirection.Up)
        {
            // An upward swipe closes the list only if it began within 50 pixels of the left edge.
            if (gesture.StartPosition.x <= 50)
            {
                OnUIHide();
            }
        }
    }
}
