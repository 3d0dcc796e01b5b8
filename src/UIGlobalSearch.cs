/*
 * Drives a keyword search window with two parts: a history list shown before searching, and a
 * result list built from a paged HTTP response. A search starts when the input field finishes
 * editing or when a history entry is clicked. LoadSearchList records the keyword, clears old
 * results and sends the request. RectListMsg then builds one group panel per response group
 * through AddGroupItem and AddGroupSubItem, stacking them by a running height. A clicked result
 * row is routed by its type to a course loader, a preview page or a news page, and each route
 * hides this window. Awake must run before Start because the history list needs the grids that
 * Awake caches.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using PriveRia;
using PriveRia.GameCore;
using Assets.Scripts.UIModule;
using Child;
using UnityEngine.UI;


public class UIGlobalSearch : UIBaseWindow
{
    /// <summary>
    /// Looked up in Awake from the scene object named UIManager, so that object must exist and
    /// carry a GlobalControl component.
    /// </summary>
    [HideInInspector]
    public GlobalControl glb_Control;

    public GameObject UIGlobalSearch_Grid;  // 结果GameObject
    public GameObject No_Message_Panel;   // 无搜索结果显示
    public GameObject UIGlobalSearchHistory;   // 搜索历史

    /// <summary>
    /// Found under UIGlobalSearchHistory in Awake. History item instances are parented here and are
    /// destroyed at the start of every LoadHistoryList.
    /// </summary>
    private GameObject HistoryListGrid; // 搜索历史Grid
    /// <summary>
    /// Lives inside HistoryListGrid, so clearing skips it by name, and LoadHistoryList moves it
    /// back to the end of the list.
    /// </summary>
    private GameObject HistoryItemRemoveBtn;    //  清空搜索历史按钮

    public InputField SearchInput    ;   // 搜索的关键字输入框
    
    /// <summary>
    /// Original size of the result grid, recorded in Awake so that resizing after a search keeps
    /// this width and changes only the height.
    /// </summary>
    private Vector2 UIGlobalSearch_Grid_ContentSize;             //  搜索结果列表的 content 

    /// <summary>
    /// Paging values sent with every search. pageCount is overwritten with TotalPages from each OK
    /// response.
    /// </summary>
    public int pageIndex = 1;           //  页数
    public int pageSize = 100;          //  每页显示的个数
    public int pageCount = 0;           //  页数总数

    private bool canRefresh;            //  开始刷新加载分页数据

    private string keyword;             //  搜索关键字

    public UIGlobalSearch() : base(WindowChangeAnimation.Show)
    {
    }

    void Awake()
    {
        // Both buttons route to OnClick, which tells them apart by GameObject name.
        BtnOnClick("UIGlobalSearch_CancelBtn", OnClick);
        BtnOnClick("HistoryItemRemoveBtn", OnClick);
        // The text passed to the listener is ignored here, because LoadSearchList reads
        // SearchInput.text itself.
        SearchInput.onEndEdit.AddListener(s => LoadSearchList());  // 输入结束后搜索

        // 控制脚本
        glb_Control = GameObject.Find("UIManager").GetComponent<GlobalControl>();

        // GameObject 绑定
        UIGlobalSearch_Grid = GameUtility.FindDeepChild(this.gameObject, "UIGlobalSearch_Grid").gameObject;
        
        UIGlobalSearch_Grid_ContentSize = UIGlobalSearch_Grid.GetComponent<RectTransform>().sizeDelta;

        HistoryListGrid = GameUtility.FindDeepChild(UIGlobalSearchHistory, "HistoryListGrid").gameObject;
        // The remove button is searched for under the history grid rather than the whole window,
        // so it must be a child of HistoryListGrid.
        HistoryItemRemoveBtn = GameUtility.FindDeepChild(HistoryListGrid, "HistoryItemRemoveBtn").gameObject;

        canRefresh = true;
    }

    // Use this for initialization
    public void Start()
    {
        // Resets paging before the history load. The list is rebuilt only when the manager's load
        // callback runs.
        pageIndex = 1;
        pageCount = 0;
        SearchHistoryManager.GetInstance().Load(this, () =>
        {
            LoadHistoryList();
        });
        
    }

    private void OnClick(GameObject go)
    {
        // 按钮逻辑
        if (go.name == "UIGlobalSearch_CancelBtn")
        {
            OnUIHide();
        }
        else if (go.name == "HistoryItemRemoveBtn")
        {
            // Clears the stored history first, then the on-screen items, then shows the
            // placeholder entry in their place.
            SearchHistoryManager.GetInstance().RemoveAll();
            ClearHistoryAllItem();

            NoHistoryList();
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnGUI()
    {
    }


    /// <summary>
    /// 加载历史搜索列表
    /// </summary>
    public void LoadHistoryList()
    {
        // Removes the previous items so repeated loads do not duplicate entries. The remove button
        // survives because it is skipped by name.
        ClearHistoryAllItem();
        List<SearchHistory> obList = SearchHistoryManager.GetInstance().historyListObj.SearchHistoryList;

        HistoryItemRemoveBtn.SetActive(false);

        if (obList.Count > 0)
        {
            if (!HistoryItemRemoveBtn.activeSelf)
            {
                HistoryItemRemoveBtn.SetActive(true);
            }

            // Each entry gets its own prefab instance carrying its SearchHistory. Its click
            // handler reruns the search with that keyword.
            foreach (SearchHistory item in obList)
            {
                string uiprefabPath = UIResourceDefine.UIPrefabPath + "UIGlobalSearchHistoryItem";
                UnityEngine.Object ownUIPrefabResource = Resources.Load(uiprefabPath);
                GameObject resourceGameObject = (GameObject)Instantiate(ownUIPrefabResource, Vector3.zero, Quaternion.identity);

                UIGlobalSearchHistoryItem scripts = resourceGameObject.GetComponent<UIGlobalSearchHistoryItem>();
                scripts.setItem(item);                                  //  将数据传递
                resourceGameObject.transform.SetParent(HistoryListGrid.transform);  // 设置父 transform
                resourceGameObject.transform.localScale = Vector3.one;
                UIEventListener.Get(resourceGameObject).onClick = this.HistoryChildEvent;
            }

            // New items are appended after the remove button, so the button is moved back to the
            // end to sit below them.
            HistoryItemRemoveBtn.transform.SetAsLastSibling();
        }
        else
        {
            NoHistoryList();
        }
    }

    /// <summary>
    /// Shows a single placeholder entry in place of history. Unlike real entries it gets no click
    /// handler, so tapping it starts no search.
    /// </summary>
    private void NoHistoryList()
    {
        string uiprefabPath = UIResourceDefine.UIPrefabPath + "UIGlobalSearchHistoryItem";
        UnityEngine.Object ownUIPrefabResource = Resources.Load(uiprefabPath);
        GameObject resourceGameObject = (GameObject)Instantiate(ownUIPrefabResource, Vector3.zero, Quaternion.identity);

        UIGlobalSearchHistoryItem scripts = resourceGameObject.GetComponent<UIGlobalSearchHistoryItem>();
        scripts.setItem(new SearchHistory() { KeyWord = "无搜索历史" });                                  //  将数据传递
        resourceGameObject.transform.SetParent(HistoryListGrid.transform);  // 设置父 transform
        resourceGameObject.transform.localScale = Vector3.one;

        // 关闭清空按钮
        HistoryItemRemoveBtn.SetActive(false);
    }

    /// <summary>
    /// 搜索列表内容获取
    /// </summary>
    public void LoadSearchList()
    {
        // 空字符串不搜索
        keyword = SearchInput.text;

        // An empty field does nothing: no history entry is added and the current results stay.
        if (string.IsNullOrEmpty(keyword)) { return; }

        if (UIGlobalSearchHistory.activeSelf)
        {
            UIGlobalSearchHistory.SetActive(false);
        }

        // The keyword is recorded in history before the request is sent, so it is kept even if the
        // request fails.
        SearchHistoryManager.GetInstance().AddItem(keyword);

        // Old result groups are destroyed before the request, so a failed request leaves the
        // result grid empty.
        ClearSearchAllItem();
        GlobalSearchParam model = new GlobalSearchParam();
        model.PageSize = pageSize;
        model.PageIndex = pageIndex;

        int infantId = 0;
        // TryParse leaves 0 when the configured id is missing or not numeric, so the request still
        // goes out, carrying 0.
        int.TryParse(ConfigManager.GetInstance().obj.InfantId, out infantId);

        int organId = 0;
        int.TryParse(ConfigManager.GetInstance().obj.OrganId, out organId);

        model.InfantId = infantId;
        model.OrganId = organId;
        model.KeyWord = keyword;
        

        // The request runs as a coroutine. RectListMsg handles the response, and on failure the
        // lambda only logs and shows a network error toast.
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_SearchByKeyWord, model, RectListMsg, false, string.Empty,(n) => { Debug.Log("Fail parser"); Toast.GetInstance("网络连接错误，请检查网络").DisplayUnityToast("Canvas", 2.0f, string.Empty, -280); }));
    }

    private void RectListMsg(JSONNode N)
    {
        // Any message other than OK is ignored, which leaves the cleared grid and the no-result
        // panel as they were.
        string tmpStr = (string)N["Message"];
        if (tmpStr == "OK")
        {
            int tmpPageIndex = N["Data"]["PageIndex"].AsInt;
            int tmpPageSize = N["Data"]["PageSize"].AsInt;
            int tmpTotalPages = N["Data"]["TotalPages"].AsInt;
            int tmpTotalCount = N["Data"]["TotalCount"].AsInt;

            // Of the paging fields read above, only TotalPages is kept, in pageCount.
            pageCount = tmpTotalPages;

            int tmpGroupsCount = N["Data"]["Groups"].Count;

            Debug.Log("RectPostMsgOK groupsCount:" + tmpGroupsCount);

            // With no groups the no-result panel is shown and the grid size is left unchanged.
            if (tmpGroupsCount == 0)
            {
                No_Message_Panel.SetActive(true);

            }
            else
            {
                if (No_Message_Panel.activeSelf)
                {
                    No_Message_Panel.SetActive(false);
                }

                // Running height of the stacked groups. Each AddGroupItem call places its group at
                // -groupH and then adds that group's height plus a gap.
                float groupH = 0;
                for (int i = 0; i < tmpGroupsCount; i++)
                {
                    JSONNode tmpData = N["Data"]["Groups"][i];

                    this.AddGroupItem(tmpData, ref groupH);
                }

                var rect = UIGlobalSearch_Grid.GetComponent<RectTransform>();
                // Width stays at the value recorded in Awake, and height is the summed group
                // heights plus GameUtility.GetOffsetHeight(). For example, groups of 3 rows and 1
                // row give 990 + 430 = 1420 before the offset.
                rect.sizeDelta = new Vector2(UIGlobalSearch_Grid_ContentSize.x, groupH + GameUtility.GetOffsetHeight());
            }
        }
    }

    /// <summary>
    /// 添加一组item 进入 Grid
    /// </summary>
    /// <param name="group"></param>
    /// <param name="groupH"></param>
    private void AddGroupItem(JSONNode group, ref float groupH)
    {
        // Each group carries a type name for the title, a numeric type that decides the more
        // button's behaviour, and its result rows.
        string typeName = (string)group["SearchTypeName"];
        int searchType = group["SearchType"].AsInt;
        JSONNode rows = group["Rows"];

        int subGroupsCount = rows.Count;

        // 显示单条对应 item 主体
        string uiprefabPath = UIResourceDefine.UIPrefabPath + "UIGlobalSearchItem";

        UnityEngine.Object ownUIPrefabResource = UnityEngine.Resources.Load(uiprefabPath);
        GameObject resourceGameObject = (GameObject)GameObject.Instantiate(ownUIPrefabResource, Vector3.zero, Quaternion.identity);

        UIGlobalSearchItem scripts = resourceGameObject.GetComponent<UIGlobalSearchItem>();
        scripts.setItemTypeId(searchType, typeName);                //  设置标题

        resourceGameObject.transform.SetParent(UIGlobalSearch_Grid.transform);       // 设置base Grid成为其父
        resourceGameObject.transform.localScale = Vector3.one;
        // Positioned by hand at the sum of the earlier group heights, so groupH must arrive
        // holding that sum.
        resourceGameObject.transform.localPosition = new Vector3(0, -groupH);

        // Height is fixed rather than measured: 120 for the header plus 280 per row, plus a 30 gap
        // after the group. With 3 rows the rows grid gets 840, the group gets 960, and groupH
        // grows by 990.
        float itemHeight = 120; // base item 高度基准

        // 逐个生成单条item
        float subItemsGridH = 0;    // 子物体的grid高度
        for (int i = 0; i < subGroupsCount; i++)
        {
            JSONNode subGroup = rows[i];
            int id = subGroup["Id"].AsInt;
            string thumb = (string)subGroup["Thumb"];
            string title = (string)subGroup["Title"];
            string Intro = (string)subGroup["Intro"];
            string userName = (string)subGroup["AddUser"];
            string courseTitle = (string)subGroup["CourseTitle"];
            string courseLevels = (string)subGroup["CourseLevels"];
            // An empty or missing AddDateTime yields empty text. Otherwise the value goes through
            // DateTime.Parse, so it must be in a format that Parse accepts, and is then turned
            // into a relative time string.
            string time = string.IsNullOrEmpty((string)subGroup["AddDateTime"]) ? string.Empty : GameUtility.DateStringFromNow(System.DateTime.Parse((string)subGroup["AddDateTime"]));
            int courseIsLook = subGroup["CourseIsLook"].AsInt;
            
            // Each row carries its own SearchType, which decides the row's layout and click
            // routing independently of the group type.
            int searchTypeSubItem = subGroup["SearchType"].AsInt;

            // Rows are parented to the group's own SubItemsGrid, not to the main result grid.
            this.AddGroupSubItem(scripts.SubItemsGrid, searchTypeSubItem, id, thumb, title, Intro, userName, courseTitle, courseLevels, time, courseIsLook);

            subItemsGridH += 280;
        }

        // 重设 子GameObject Grid size (width<1080  height 是 item高度的累加
        scripts.SubItemsGrid.GetComponent<RectTransform>().sizeDelta = new Vector2(GameUtility.LogicWidth, subItemsGridH);
        
        // 设置本次单条item 的总高度
        itemHeight += subItemsGridH;
        scripts.GetComponent<RectTransform>().sizeDelta = new Vector2(GameUtility.LogicWidth, itemHeight);

        // 计算整体高度
        groupH += (itemHeight + 30);
    }

    /// <summary>
    /// 添加一个子 item 到 Grid 上
    /// </summary>
    /// <param name="parentObj"></param>
    private void AddGroupSubItem(GameObject parentObj, int searchType, int id, string thumb, string title, string Intro, string userName, string courseTitle, string courseLevels, string date, int courseIsLook)
    {
        // 显示单条 Grid 中的条目
        string uiprefabPath = UIResourceDefine.UIPrefabPath + "UIGlobalSearchSubItem";

        UnityEngine.Object ownUIPrefabResource = UnityEngine.Resources.Load(uiprefabPath);
        GameObject resourceGameObject = (GameObject)Instantiate(ownUIPrefabResource, Vector3.zero, Quaternion.identity);

        UIGlobalSearchSubItem scripts = resourceGameObject.GetComponent<UIGlobalSearchSubItem>();

        // The current keyword is passed so the row can highlight matches in its title and user
        // name.
        scripts.setItemTypeId(keyword, searchType, id, title, Intro, userName, courseTitle, courseLevels, date, courseIsLook);
        
        // The thumbnail downloads in the row's own coroutine and fills in after the row is already
        // shown.
        scripts.SetItemImage(thumb);
        resourceGameObject.transform.SetParent(parentObj.transform);       // 设置GridContainer 为其父
        resourceGameObject.transform.localScale = Vector3.one;

        // Row clicks go to GridChildEvent, which reads the id and type stored on the row.
        UIEventListener.Get(resourceGameObject).onClick = this.GridChildEvent;
    }

    public override void OnUIHide()
    {
        UIManager glb = UIManager.GetInstance();
        glb.HideWindow(WindowID.WindowID_UIGlobalSearch);

        // The message box is hidden only when its instantiated clone is found in the scene by
        // name.
        if (GameObject.Find("UIMessageBox(Clone)"))
        {
            glb.HideWindow(WindowID.WindowID_MessageBox);
        }

        // Returns to the menu window recorded in GlbUIControl, together with the main menu.
        glb.ShowWindow(GlbUIControl.CurrentMenuWindowID);
        glb.ShowWindow(WindowID.WindowID_UIMainMenu);
    }

    public override void OnUIShow()
    {

    }

    public void GridChildEvent(GameObject button)
    {
        // Buttons without a UIGlobalSearchSubItem are ignored, and so are types other than 0, 1
        // and 2.
        UIGlobalSearchSubItem script = button.GetComponent<UIGlobalSearchSubItem>();

        if (script)
        {
            int id = script.GetId();
            int typeId = script.GetTypeId();
            
            if (typeId == 0) // 课程
            {
                // The id is stored in both managers before the lock check, so it is set even when
                // a locked course shows only a toast.
                UIManager.GetInstance().getId = id;

                ClassRoomManager.GetInstance().CurrCourseId = id;
                if (script.isLock)
                {
                    Toast toastApi = Toast.GetInstance("课程还没有解锁");
                    toastApi.DisplayUnityToast("Canvas", 2.0f, string.Empty, -280);
                }
                else
                {
                    // The loading window opens the detailed course screen in landscape, and the
                    // course's back target is set to the home menu rather than this search window.
                    ClassRoomManager.GetInstance().PreWindowID = WindowID.WindowID_UIHomeMenu;

                    var ld = (UILoading)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UILoading);
                    ld.ShowLoading(WindowID.WindowID_UIDetailedCourse, 0.6f, ScreenOrientation.LandscapeLeft, false, null);

                    UIManager.GetInstance().HideWindow(WindowID.WindowID_UIGlobalSearch);
                }
            }
            else if (typeId == 1)       // 话题
            {
                ShowH5(id);
            }
            else if (typeId==2)     // 新闻
            {
                ShowNews(id);
            }
        }
    }

    /// <summary>
    /// 历史记录历史点击事件
    /// </summary>
    /// <param name="button"></param>
    public void HistoryChildEvent(GameObject button)
    {
        UIGlobalSearchHistoryItem script = button.GetComponent<UIGlobalSearchHistoryItem>();
        if (script)
        {
            // Setting the text in code does not fire onEndEdit, so the search is started here
            // directly.
            SearchInput.text = script.SearchHistoryObj.KeyWord;
            LoadSearchList();
        }
    }

    /// <summary>
    /// 清除所有 SearchList
    /// </summary>
    public void ClearSearchAllItem()
    {
        // Destroy takes effect at the end of the frame, so childCount stays the same during the
        // loop and every index is visited. A child named UIGlobalSearchHistory is hidden rather
        // than destroyed, so the history panel survives if it sits in this grid.
        for (int i = 0; i < UIGlobalSearch_Grid.transform.childCount; i++)
        {
            GameObject item = UIGlobalSearch_Grid.transform.GetChild(i).gameObject;

            if (item.name == "UIGlobalSearchHistory")
            {
                if (item.activeSelf)
                {
                    item.SetActive(false);
                }
            }
            else
            {
                UnityEngine.Object.Destroy(item);
            }
        }
    }

    /// <summary>
    /// 清除所有 HistoryList
    /// </summary>
    public void ClearHistoryAllItem()
    {
        Transform grid = HistoryListGrid.transform;
        // The same deferred Destroy keeps the indexes stable here, and only the remove button is
        // kept.
        for (int i = 0; i < grid.childCount; i++)
        {
            GameObject item = grid.GetChild(i).gameObject;

            if (item.name != "HistoryItemRemoveBtn")
            {
                UnityEngine.Object.Destroy(item);
            }            
        }
    }

    #region 打开 H5

    /// <summary>
    /// 显示新闻详情
    /// </summary>
    /// <param name="id"></param>
    private void ShowNews(int id)
    {
        var newsPage = (UINews)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UINews);

        if (newsPage)
        {
            // The news URL format takes the item id, the infant id and the kid name. The name is
            // URL-escaped so its characters survive inside the URL.
            string sid = ConfigManager.GetInstance().obj.InfantId;
            string sname = ConfigManager.GetInstance().obj.KidName;
            string newsUrlFormat = HTTPClient.GetInstance().NewUrl;

            sname = WWW.EscapeURL(sname);
            string urlStr = string.Format(newsUrlFormat, id, sid, sname);

            newsPage.DoView(urlStr, "创客新闻");
            // Back navigation from the news page returns to this window.
            newsPage.SetReturnWindowId(WindowID.WindowID_UIGlobalSearch);

            // This window is hidden only when the news window was actually returned.
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIGlobalSearch);
        }
    }

    /// <summary>
    /// 显示H5页面
    /// </summary>
    /// <param name="id"></param>
    private void ShowH5(int id)
    {
        var gotoPage = (UIPreView)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIPreView);

        // The preview page receives the topic id and this window as its return target.
        gotoPage.DoView(id, WindowID.WindowID_UIGlobalSearch);

        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIGlobalSearch);
    }

    #endregion
}
