/*
 * Shows a paged, filterable list of art works in a scrolling grid. Start resets paging and filter
 * state, wires the filter menus, clears the grid and calls LoadList, which posts the current page,
 * level id and sort type and hands the reply to RectListMsg; that appends one prefab item per row,
 * resizes the grid and records the total page count. The filter menus, the swipe-up refresh and
 * the scroll view's end-drag handler all change pageIndex or a filter field and then call LoadList
 * again. isLoading lets the scroll view skip paging while a request is out, and tapping an item
 * opens the preview window for its id.
 */
using UnityEngine;
using UnityEngine.UI;
using PriveRia;
using SimpleJSON;
using System;
using ImageLoader;
using Assets.Scripts.UIModule;

/// <summary>
/// A window whose paging fields are public so that UIArtWorkListScrollView can read and advance
/// them.
/// </summary>
public class UIArtWorkList : UIBaseWindow
{

    //UI Object

    [HideInInspector]
    public GlobalControl glb_Control;
    /// <summary>
    /// Awake replaces this with a deep search for the child named ArtWorkList_Grid, so any
    /// inspector value is overwritten.
    /// </summary>
    public GameObject ArtWorkList_Grid;

    public GameObject No_Message_Panel;

    /// <summary>
    /// Shown whenever a filter menu is open. The filter buttons read its activeSelf to tell whether
    /// a menu is open, and clicking it closes both menus.
    /// </summary>
    public GameObject UIArtWorkList_Filter_Content_Mask;
	public GameObject UIArtWorkList_Filter_Content_Date;   //筛选内容:按日期
	public GameObject UIArtWorkList_Filter_Content_Level;  //筛选内容:按等级

    /// <summary>
    /// Each filter has a default button and a blue button, and one of each pair is shown at a time;
    /// the blue one carries the chosen item's text.
    /// </summary>
    public GameObject Filter_Btn_Level_Default;
    public GameObject Filter_Btn_Level_Blue;
    public GameObject Filter_Btn_Date_Default;
    public GameObject Filter_Btn_Date_Blue;
    /// <summary>
    /// The grid size captured in Awake; RectListMsg keeps this width when it recomputes the height.
    /// </summary>
    public Vector2 ArtWorkList_Grid_ContentSize;


    Base.TabFile tab = new Base.TabFile();


    private int nowId;               //当前点击的 分类对象标识

    /// <summary>
    /// pageIndex is 1-based. pageCount is taken from the server's TotalPages and tells the scroll
    /// view whether another page may be requested.
    /// </summary>
    public int pageIndex;
    public int pageSize;
    public int pageCount;
    /// <summary>
    /// 0 means no level filter; otherwise it is the index parsed from the chosen menu item's name.
    /// </summary>
    public int courseLevelsId;           //等级id
    public int dateTimeType;             //日期分类
    /// <summary>
    /// Set from the date menu's chosen index and sent as the request's SortType; 0 is the default.
    /// </summary>
    public int sortType;
    /// <summary>
    /// True from LoadList until either the reply handler or the failure callback runs.
    /// </summary>
    public bool isLoading;               //正在加载

    public UIArtWorkList() : base(WindowChangeAnimation.Show) { }

    /// <summary>
    /// OnGUI rewrites this from the vertical scrollbar. It is true only while the scrollbar is at
    /// 1, and a swipe up restarts the list only in that state.
    /// </summary>
    private bool canRefresh;

    //初始化
    void Awake()
    {
        //按钮
        BtnOnClick("UIArtWorkList_ScanBtn", OnClick);
		BtnOnClick("UIArtWorkList_SearchBtn", OnClick);
        BtnOnClick("UIArtWorkList_Filter_Btn_Level", OnClick);
        BtnOnClick("UIArtWorkList_Filter_Btn_Date", OnClick);
        BtnOnClick("UIArtWorkList_Filter_Content_Mask", OnClick);
        BtnOnClick("UIArtWorkList_BackBtn", OnClick);
        BtnOnClick("UIArtWorkList_PublishShow", OnClick);

	//控件设置

        glb_Control = GameObject.Find("UIManager").GetComponent<GlobalControl>();  //查找全局控制脚本
		// Awake runs before Start, so the grid reference and its original size are ready before
		// the first LoadList.
		ArtWorkList_Grid = GameUtility.FindDeepChild(gameObject,"ArtWorkList_Grid").gameObject;
        ArtWorkList_Grid_ContentSize = ArtWorkList_Grid.GetComponent<RectTransform>().sizeDelta;

        canRefresh = true;
    }

    public void Start()
    {
		// Starts at page 1 with 10 items per page, no level filter and sort 0; the refresh branch
		// of OnClick runs this again.
		pageIndex = 1;
		pageSize = 10;
		pageCount = 0;
		courseLevelsId = 0;//筛选默认全部
		dateTimeType = 0;
        sortType = 0;
        UIArtWorkList_Filter_Content_Level.SetActive(false);
        UIArtWorkList_Filter_Content_Date.SetActive(false);
        UIArtWorkList_Filter_Content_Mask.SetActive(false);
        // Binds every child of each menu to FilterLevelItemEvent; each child's name must carry its
        // index after the first underscore.
        FilterItemBindClick(UIArtWorkList_Filter_Content_Level);
        FilterItemBindClick(UIArtWorkList_Filter_Content_Date);

		// Clearing before loading makes the first page replace the grid contents rather than
		// extend them.
		ClearAllItem ();
		LoadList();
    }

    //点击事件
	private void OnClick(GameObject go)
	{

        // Dispatches on the clicked object's name; a name that matches no branch does nothing.
        if (go.name == "UIArtWorkList_ScanBtn")
        {
            // Opens the AR camera, hides this window and the side line, and tells the scan window
            // to return here.
            GameUtility.OpenARCamera(true);
			UIManager.GetInstance().HideWindow(WindowID.WindowID_UIArtWorkList);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UISideLine);

            UIScan win = (UIScan)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIScan);
            win.SetReturnWindow(WindowID.WindowID_UIArtWorkList);
        }
        else if (go.name == "UIArtWorkList_SearchBtn")
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIArtWorkList);
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIGlobalSearch);
        }
        else if (go.name == "UIIdeaLibrary_Refresh")
        {
            // Runs Start only while canRefresh is set and then clears the flag; OnGUI sets it
            // again from the scrollbar.
            if (canRefresh)
            {
                Start();
                canRefresh = false;
            }
        }
        else if (go.name == "UIArtWorkList_Filter_Content_Mask")
        {
			UIArtWorkList_Filter_Content_Level.SetActive (false);
			UIArtWorkList_Filter_Content_Date.SetActive (false);
            UIArtWorkList_Filter_Content_Mask.SetActive(false);
        }
        else if (go.name == "UIArtWorkList_Filter_Btn_Level")
        {
            // Each filter button toggles. If any menu is open (the mask is visible), everything
            // closes; otherwise the mask and only this button's menu open. Pressing the other
            // filter button while a menu is open therefore closes it rather than switching menus.
            if (UIArtWorkList_Filter_Content_Mask.activeSelf == true)
            {
                UIArtWorkList_Filter_Content_Level.SetActive(false);
                UIArtWorkList_Filter_Content_Date.SetActive(false);
                UIArtWorkList_Filter_Content_Mask.SetActive(false);
            }
            else
            {
                UIArtWorkList_Filter_Content_Mask.SetActive(true);
                UIArtWorkList_Filter_Content_Level.SetActive(true);
                UIArtWorkList_Filter_Content_Date.SetActive(false);
            }
        }
        else if (go.name == "UIArtWorkList_Filter_Btn_Date")
        {
            if (UIArtWorkList_Filter_Content_Mask.activeSelf == true)
            {
                UIArtWorkList_Filter_Content_Level.SetActive(false);
                UIArtWorkList_Filter_Content_Date.SetActive(false);
                UIArtWorkList_Filter_Content_Mask.SetActive(false);
            }
            else
            {
                UIArtWorkList_Filter_Content_Mask.SetActive(true);
                UIArtWorkList_Filter_Content_Level.SetActive(false);
                UIArtWorkList_Filter_Content_Date.SetActive(true);
            }
        }
        else if (go.name == "UIArtWorkList_BackBtn")
        {
			UIManager.GetInstance().HideWindow(WindowID.WindowID_UIArtWorkList);
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UISideLine);
        }
        else if (go.name == "UIArtWorkList_PublishShow")
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIArtWorkList);
            UIShowType win = (UIShowType)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIShowType);
            win.SetReturnWindowId(WindowID.WindowID_UIArtWorkList,false);
        }
    }

	private void FilterItemBindClick(GameObject Filter)
	{
		// Assigns onClick rather than adding to it, so running Start again does not stack
		// handlers.
		Transform g = Filter.transform;
		if (g != null) 
		{
			for (int i = 0; i < g.childCount; i++)
			{
				Transform child = g.GetChild(i);
				UIEventListener.Get(child.gameObject).onClick = FilterLevelItemEvent;
			}
		}
	}
    
    private void FilterLevelItemEvent(GameObject button)
	{
		// The index is the text after the first underscore of the item's name, so a name like X_2
		// gives 2. If parsing fails the index stays 0, which takes the no-filter branch below. The
		// name must contain an underscore.
		int index = 0;
		int.TryParse (button.name.Split('_') [1], out index);

		// Every sibling in the same menu is reset to its unchecked text before the clicked one is
		// marked checked, so only one item per menu shows as checked.
		Transform tf = button.transform.parent;
		for (int i = 0; i < tf.childCount; i++)
		{
			Transform child = tf.GetChild(i);
			GameObject btn_text = child.Find("Item_Text").gameObject;  
			GameObject btn_checked = child.Find("Item_Text_Checked").gameObject;  
			btn_text.SetActive(true);
			btn_checked.SetActive (false);
		}
		GameObject btn_text_ck = button.transform.Find("Item_Text").gameObject;  
		GameObject btn_checked_ck = button.transform.Find("Item_Text_Checked").gameObject;
		btn_text_ck.SetActive(false);
		btn_checked_ck.SetActive(true);
		// This label text becomes the caption of the blue filter button.
		string itemText = btn_checked_ck.GetComponent<Text>().text;


		// Any selection closes both menus and the mask.
		UIArtWorkList_Filter_Content_Level.SetActive(false);
		UIArtWorkList_Filter_Content_Date.SetActive(false);
		UIArtWorkList_Filter_Content_Mask.SetActive(false);

		// The parent menu's name decides which filter the index applies to.
		string TabName = tf.gameObject.name;

		// An index above 0 shows the blue button with the item's text. Zero or less restores the
		// default button and stores that value as the filter.
		if (index > 0)
		{
            if (TabName == "UIArtWorkList_Filter_Content_Level")
			{
				Filter_Btn_Level_Default.SetActive(false);
				Filter_Btn_Level_Blue.SetActive(true);
				Text text = GameUtility.FindDeepChild<Text>(Filter_Btn_Level_Blue,  "Text");
				text.text = itemText;
				courseLevelsId = index;
			}
			else if (TabName == "UIArtWorkList_Filter_Content_Date")
			{
				Filter_Btn_Date_Default.SetActive(false);
				Filter_Btn_Date_Blue.SetActive(true);
				Text text = GameUtility.FindDeepChild<Text>(Filter_Btn_Date_Blue, "Text");
				text.text = itemText;
                sortType = index;
            }
		}
		else
		{
            
			if (TabName == "UIArtWorkList_Filter_Content_Level")
			{
                
                Filter_Btn_Level_Default.SetActive(true);
                Filter_Btn_Level_Blue.SetActive(false);
				courseLevelsId = index;
            }
			else if (TabName == "UIArtWorkList_Filter_Content_Date")
			{
                
                Filter_Btn_Date_Default.SetActive(true);
				Filter_Btn_Date_Blue.SetActive(false);
                sortType = index;
            }
		}
		// Any filter change restarts from page 1 and clears the grid before loading.
		pageIndex = 1;
		ClearAllItem ();
		LoadList();//筛选模块
	}
    void OnGUI()
    {
        // The scrollbar is looked up on every OnGUI call, and canRefresh is true only at its
        // maximum value of 1.
        GameObject goVerticalScrollbar = GameUtility.FindDeepChild(gameObject, "Scrollbar Vertical").gameObject;
        canRefresh = goVerticalScrollbar.GetComponent<Scrollbar>().value >= 1;
    }
    /// <summary>
    /// 获取列表
    /// </summary>
    public void LoadList()
    {
        // With an empty InfantId nothing is sent and isLoading is left unchanged.
        string InfantId = ConfigManager.GetInstance().obj.InfantId;
        if (InfantId == string.Empty)
        {
            return;
        }
        // The request carries the current page, page size, level filter and sort type. InfantId
        // must parse as an int, or int.Parse throws.
        ArtWorkList PostL = new ArtWorkList();
        PostL.PageSize = pageSize;
        PostL.PageIndex = pageIndex;
        PostL.CourseLevelsId = courseLevelsId;
        PostL.SortType = sortType;             //排序方式
        PostL.InfantId = int.Parse(InfantId);
        // Set before the coroutine starts so that the scroll view will not request another page in
        // the meantime.
        isLoading = true;
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_GetOrganH5WorkList, PostL, new MsgHandler(RectListMsg),
           true, string.Empty, (N) =>
           {
               Debug.Log("Fail parser");
               isLoading = false;
               // On failure the page index steps back, never below 1, so the next end-drag asks
               // for the same page again. For example, a failed request for page 3 leaves
               // pageIndex at 2, and the next drag requests 3 again.
               pageIndex = Math.Max(1, pageIndex - 1);
           }));
    }

    /// <summary>
    /// 收到列表
    /// </summary>
    private void RectListMsg(SimpleJSON.JSONNode N)
    {
        // Cleared before the Message check, so a non-OK reply also ends the loading state.
        isLoading = false;
        string Message = (string)N["Message"];
        if (Message == "OK")
        {
            int PageIndex = N["Data"]["PageIndex"].AsInt;
            int PageSize = N["Data"]["PageSize"].AsInt;
            int TotalPages = N["Data"]["TotalPages"].AsInt;//总页数
            int TotalCount = N["Data"]["TotalCount"].AsInt;//总数
            // TotalPages bounds how far the scroll view will page.
            pageCount = TotalPages;
            int Count = N["Data"]["Rows"].Count;
            Debug.Log("RectPostMsgOK Count:" + Count);
            // An empty page shows the no-message panel and leaves the existing items. A non-empty
            // page hides the panel and appends its rows after the items already in the grid.
            if (Count == 0)
            {
                No_Message_Panel.SetActive(true);
            }
            else
            {
                if (No_Message_Panel.activeSelf == true)
                {
                    No_Message_Panel.SetActive(false);
                }
                for (int i = 0; i < Count; i++)
                {
                    JSONNode child = N["Data"]["Rows"][i];
                    H5WorkListItem item = new H5WorkListItem();
                    item.Id = child["Id"].AsInt;
                    item.Thumb = child["Thumb"].Value;
                    item.Name = child["Name"].Value;
                    item.AddUser = child["AddUser"].Value;
                    item.Describ = child["Describ"].Value;
                    item.CourseTitle = child["CourseTitle"].Value;
                    item.CourseLevels = child["CourseLevels"].Value;
                    item.AddDateTime = child["AddDateTime"].Value.ToDateOrNull();
                    item.Avatar = child["Avatar"].Value;
                    item.OrganName = child["OrganName"].Value;
                    item.CollectionCount = child["CollectionCount"].AsInt;
                    item.LikeCount = child["LikeCount"].AsInt;
                    item.ReadCount = child["ReadCount"].AsInt;
                    item.CollectionInfantCount = child["CollectionInfantCount"].AsInt;
                    item.LikeInfantCount = child["LikeInfantCount"].AsInt;
                    item.VideoURL = child["VideoURL"].Value;
                    item.CreativeTheme = child["CreativeTheme"].Value;
                    item.IsCreativeLibrary = child["IsCreativeLibrary"].AsInt;
                    item.IsFeatured = child["IsFeatured"].AsInt;
                    AddClassItem(item);
                }
                // The height is 920 per child plus 250 plus GameUtility's offset, counted over all
                // children so far. For example, 10 items give 9450 plus the offset. The width
                // stays at the size captured in Awake.
                int count_child = ArtWorkList_Grid.transform.childCount;
                float height = count_child * 920 + 250 + GameUtility.GetOffsetHeight();
                ArtWorkList_Grid.GetComponent<RectTransform>().sizeDelta = new Vector2(ArtWorkList_Grid_ContentSize.x, height);
			}
        }
        else
        {
            // A non-OK reply steps pageIndex back, never below 1, as the failure callback does.
            pageIndex = Math.Max(1, pageIndex - 1);
        }
    }
    /// <summary>
    /// 生成item
    /// </summary>
    private void AddClassItem(H5WorkListItem item)
    {
        // Loads the UIIndexWorkItem prefab from Resources on each call, fills it from the row and
        // parents it to the grid. The scale is reset to 1 after parenting.
        string path = UIResourceDefine.UIPrefabPath + "UIIndexWorkItem";
        GameObject prefab = Resources.Load<GameObject>(path);
        GameObject go = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
        UIIndexWorkItem _item = go.GetComponent<UIIndexWorkItem>();
        _item.SetInit(item);
        go.transform.SetParent(ArtWorkList_Grid.transform);
        go.transform.localScale = Vector3.one;

        // Taps on items go to GridChildEvent.
        UIEventListener.Get(go).onClick = GridChildEvent;
    }
	public override void OnUIHide()
	{
		//返回 隐藏消息窗口
		GameObject msgBox = GameObject.Find("UIMessageBox(Clone)");
		if (msgBox)
		{
			UIManager.GetInstance().HideWindow(WindowID.WindowID_MessageBox);
		}
	}
    public override void OnUIShow()
    {
        GlbUIControl.CurrentMenuIndex = 1;
    }
    //Grid下的子对象点击事件
    public void GridChildEvent(GameObject button)
    {
        // Objects without a UIIndexWorkItem are ignored. Otherwise the item's id is stored in
        // nowId and its preview is opened.
        UIIndexWorkItem item = button.GetComponent<UIIndexWorkItem>();
        if (item)
        {
            int _id = item.GetID();
            nowId = _id;
            ShowH5(_id);
        }
    }
    /// <summary>
    /// 清除所有item
    /// </summary>
    public void ClearAllItem()
    {
        // Finds the grid by name in the scene rather than through ArtWorkList_Grid. Destroy takes
        // effect at the end of the frame, so childCount stays fixed during the loop and every
        // child is visited.
        GameObject grid = GameObject.Find("ArtWorkList_Grid");
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            GameObject childGo = grid.transform.GetChild(i).gameObject;
            GameObject.Destroy(childGo);
        }
    }
    private void ShowH5(int id)
    {
        // Opens the preview for the id, with this window as the one to return to.
        UIPreView win = (UIPreView)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIPreView); 
        win.DoView(id, WindowID.WindowID_UIArtWorkList, true, string.Empty);
    }


    //捕获手势，划动手势
    private void OnSwipe(SwipeGesture gesture)
    {
        Vector2 move = gesture.Move;
        float velocity = gesture.Velocity;
        FingerGestures.SwipeDirection direction = gesture.Direction;
        Debug.Log("OnSwipe,move=" + move + ",velocity=" + velocity + ",direction=" + direction);
        //上划手势动作
        if (direction == FingerGestures.SwipeDirection.Up)
        {
           // A swipe up reloads from page 1 only while canRefresh is true, that is, while the list
           // is scrolled to the top.
           if(canRefresh == true)
            {
                pageIndex = 1;
                ClearAllItem();
                LoadList();
            }
        }
        //右划手势动作
        if (direction == FingerGestures.SwipeDirection.Right)
        {
            // A swipe right returns to the side line window, just as the back button does.
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIArtWorkList);
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UISideLine);
            
        }
    }
}
