/*
 * Runs the home screen. It loads a banner carousel and a paged list of works over HTTP and binds
 * each to a LoopListView, which builds rows on demand through index callbacks. The work list is
 * always one row longer than the loaded data, and that extra row is a load-more tip. Drag
 * callbacks move the tip through None, WaitRelease and WaitLoad; releasing in WaitRelease raises
 * pageIndex and appends the next page, and a failed request lowers it again. The filter menus set
 * creativeThemeId or sortType and reload from page 1, while Update advances the banner on a timer
 * and periodically polls application tips to decide whether to show the course-receive window.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DG.Tweening;
using EasyAR;
using SimpleJSON;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;
using PriveRia;
using UnityEngine.Video;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Aliyun.OSS;

public class UIIndex : UIBaseWindow
{
    /// <summary>
    /// Looked up in Awake through the scene object named "UIManager".
    /// </summary>
    [HideInInspector]
    public GlbUIControl glbui_Control;
    /// <summary>
    /// Shown when a finished load leaves h5WorkList empty, and hidden otherwise.
    /// </summary>
    GameObject MainArtWork_Empty;
    /// <summary>
    /// Active whenever either filter panel is open. The filter buttons read its activeSelf to
    /// choose between opening and closing, and clicking it closes both panels.
    /// </summary>
    GameObject MainArtWorkList_Filter_Content_Mask;
    GameObject MainArtWorkList_Filter_Content_1;
    GameObject MainArtWorkList_Filter_Content_2;
    GameObject MainArtWorkList_Filter_Btn_2_Default;
    GameObject MainArtWorkList_Filter_Btn_2_Blue;
    GameObject MainArtWorkList_Filter_Btn_1_Default;
    GameObject MainArtWorkList_Filter_Btn_1_Blue;
    GameObject ScanBtn;
    public GameObject messageImage;
    /// <summary>
    /// Page number for the next request, starting at 1. A successful response overwrites it with
    /// the server's PageIndex. A load-more raises it before sending and LoadMoreFailed lowers it on
    /// failure.
    /// </summary>
    [HideInInspector]
    public int pageIndex = 1;
    [HideInInspector]
    public int pageSize = 10;
    /// <summary>
    /// TotalPages from the last response. It stays 0 until the first response arrives, and
    /// OnWorkDraging treats 0 as "unknown", so load-more is not blocked.
    /// </summary>
    [HideInInspector]
    public int pageCount = 0;
    [HideInInspector]
    public int totalCount;
    /// <summary>
    /// Sent as CreativeThemeId with every list request. Choosing a theme item sets it to that
    /// item's id, and choosing an item whose parsed id is 0 sets it back to 0.
    /// </summary>
    [HideInInspector]
    public int creativeThemeId = 0;
    /// <summary>
    /// Sent as SortType, set from the sort panel the same way creativeThemeId is set from the theme
    /// panel.
    /// </summary>
    [HideInInspector]
    public int sortType = 0;
    /// <summary>
    /// Rows from every page loaded since the last page-1 load, in server order. Row i of the main
    /// list shows element i.
    /// </summary>
    private List<H5WorkListItem> h5WorkList;
    /// <summary>
    /// Height given to the load-more row while it is visible. OnWorkDraging also uses it as the
    /// drag threshold.
    /// </summary>
    private float loadMoreTipItemHeight = 200;

    /// <summary>
    /// The base constructor receives WindowChangeAnimation.Show as this window's change animation.
    /// </summary>
    public UIIndex() : base (WindowChangeAnimation.Show) { }

    /// <summary>
    /// The main list is sized to this value + 1, so the row at index h5WorkTotalCount is always the
    /// load-more tip.
    /// </summary>
    int h5WorkTotalCount
    {
        get
        {
            return h5WorkList.Count;
        }
    }

    LoopListView mainLoopListView;
    /// <summary>
    /// Starts at the enum default. Only OnWorkDraging, OnWorkEndDrag and LoadMoreFailed change it,
    /// and a delayed callback returns it to None.
    /// </summary>
    LoadMoreTipStatus loadMoreTipStatus;
    bool isLoadMoreOrRefresh;


    /// <summary>
    /// 在Inspector面板中赋值的初始化函数
    /// </summary>
    private void Awake()
    {
        // Every lookup here runs before Start, which shows, hides and binds these objects.
        messageImage = GameUtility.FindDeepChild(gameObject, "messageImage").gameObject;
        glbui_Control = GameObject.Find("UIManager").GetComponent<GlbUIControl>();
        mainLoopListView = GameUtility.FindDeepChild<LoopListView>(gameObject, "MainScrollView");
        GameObject mainContent = GameUtility.FindDeepChild(gameObject, "MainContent").gameObject;
        bannerLoopListView = GameUtility.FindDeepChild<LoopListView>(mainContent, "MainBannerList");
        dotsRootObj = GameUtility.FindDeepChild(mainContent, "DotsRoot");
        MainArtWork_Empty = GameUtility.FindDeepChild(mainContent, "MainArtWork_Empty").gameObject;
        MainArtWorkList_Filter_Content_1 = GameUtility.FindDeepChild(mainContent, "MainArtWorkList_Filter_Content_1").gameObject;
        MainArtWorkList_Filter_Content_2 = GameUtility.FindDeepChild(mainContent, "MainArtWorkList_Filter_Content_2").gameObject;
        MainArtWorkList_Filter_Btn_2_Default = GameUtility.FindDeepChild(mainContent, "MainArtWorkList_Filter_Btn_2_Default").gameObject;
        MainArtWorkList_Filter_Btn_2_Blue = GameUtility.FindDeepChild(mainContent, "MainArtWorkList_Filter_Btn_2_Blue").gameObject;
        MainArtWorkList_Filter_Btn_1_Default = GameUtility.FindDeepChild(mainContent, "MainArtWorkList_Filter_Btn_1_Default").gameObject;
        MainArtWorkList_Filter_Btn_1_Blue = GameUtility.FindDeepChild(mainContent, "MainArtWorkList_Filter_Btn_1_Blue").gameObject;
        // Every button routes to OnClick, which dispatches on the GameObject name, so these names
        // must match its case labels. The returned objects are kept where other code toggles them
        // later.
        BtnOnClick("UIHome_ARBtn", OnClick);
        BtnOnClick("UIHome_SearchBtn", OnClick);
        ScanBtn = BtnOnClick("UIHome_ScanBtn", OnClick);
        BtnOnClick("MainArtWorkList_Filter_Btn_2", OnClick);
        BtnOnClick("MainArtWorkList_Filter_Btn_1", OnClick);
        MainArtWorkList_Filter_Content_Mask = BtnOnClick("MainArtWorkList_Filter_Content_Mask", OnClick);
        // Only the sort panel is bound here. The theme panel's items are created at runtime, so
        // LoadCreativeThemeFilter binds them after instantiating them.
        FilterItemBindClick(MainArtWorkList_Filter_Content_1);
        h5WorkList = new List<H5WorkListItem>();
    }

    /// <summary>
    /// 在Inspector面板中赋值的初始化函数
    /// </summary>
    private void Start()
    {
        // The message badge appears when there are unread comments or a new version.
        if (ConfigManager.GetInstance().obj.UnReadCommentCount > 0 || ConfigManager.GetInstance().obj.IsHasNewVersion)
        {
            messageImage.SetActive(true);
        }
        else
        {
            messageImage.SetActive(false);
        }
        // For AccountId "57" the scan button is hidden.
        if (ConfigManager.GetInstance().obj.AccountId == "57")
        {
            ScanBtn.SetActive(false);
        }
        EventAnalyticsManager.Instance.TrackPage(this, AppPageAnalyticsId.DailyUseApp, string.Empty);
        //初始化系列参数
        pageIndex = 1;
        // Paging and filters go back to their defaults, so the first request asks for page 1 with
        // no theme and sort 0.
        pageSize = 10;
        pageCount = 0;
        creativeThemeId = 0;
        sortType = 0;
        // All filter panels and the mask start closed, which keeps the mask's activeSelf in step
        // with the panels for OnClick.
        MainArtWorkList_Filter_Content_2.SetActive(false);
        MainArtWorkList_Filter_Content_1.SetActive(false);
        MainArtWorkList_Filter_Content_Mask.SetActive(false);
        // The banner view is initialised only inside this callback, because bannerPageCount is
        // known only after the response. If the request fails, the banner list is never
        // initialised and auto-play never starts.
        LoadBanners(() =>
            {
                //绑定Banner初始化
                LoopListViewInitParam initParam = LoopListViewInitParam.CopyDefaultInitParam();
                initParam.mSnapVecThreshold = 99999f;
                // These hooks let OnBannerEndDrag pick the snap target itself and let dragging
                // pause auto-play.
                bannerLoopListView.mOnBeginDragAction = OnBannerBeginDrag;
                bannerLoopListView.mOnDragingAction = OnBannerDraging;
                bannerLoopListView.mOnEndDragAction = OnBannerEndDrag;
                bannerLoopListView.mOnSnapNearestChanged = OnBannerSnapNearestChanged;
                bannerLoopListView.InitListView(bannerPageCount, OnGetBannerItemByIndex, initParam);
                InitBannerDots();
                // Starts the auto-play countdown that Update reads, so the first automatic slide
                // comes loadDelayTime (3) seconds after the banners load.
                waitLoadTime = loadDelayTime;
                isWaitLoad = true;
            }
        );
        //加载创意栏目
        LoadCreativeThemeFilter();
        // With 10 works loaded, the list gets 11 rows: 0 to 9 are works and 10 is the load-more
        // tip.
        LoadMainArtWorkList(() =>
            {
                mainLoopListView.InitListView(h5WorkTotalCount + 1, OnGetWorkItemByIndex);
                mainLoopListView.mOnBeginDragAction = OnWorkBeginDrag;
                mainLoopListView.mOnDragingAction = OnWorkDraging;
                mainLoopListView.mOnEndDragAction = OnWorkEndDrag;
            }
        );
        // Kept because Update checks its GuideMask before polling application tips.
        mainMenu = (UIMainMenu)UIManager.GetInstance().GetGameWindow(WindowID.WindowID_UIMainMenu);
        if (mainMenu)
        {
            mainMenu.ShowMenuGuide();
        }
    }
    /// <summary>
    /// 刷新
    /// </summary>
    public void Refresh(Action completeAction)
    {
        // A page-1 load replaces h5WorkList instead of appending, so this reload starts a fresh
        // list.
        pageIndex = 1;
        LoadMainArtWorkList(() =>
        {
            // If no rows are on screen, the list is not resized and completeAction is not called.
            if (mainLoopListView.ShownItemCount == 0)
            {
                return;
            }
            mainLoopListView.SetListItemCount(h5WorkTotalCount + 1, true);
            mainLoopListView.RefreshAllShownItem();
            // After the data is replaced, the view scrolls back to the first row.
            mainLoopListView.MovePanelToItemIndex(0, 0);
            if (completeAction != null)
            {
                completeAction();
            }
        });
    }

    /// <summary>
    /// BTN点击事件的统一处理
    /// </summary>
    private void OnClick(GameObject go)
    {
        // Each case label is the name of an object registered in Awake.
        switch (go.name)
        {
            case "MainArtWorkList_Filter_Content_Mask":
                MainArtWorkList_Filter_Content_2.SetActive(false);
                MainArtWorkList_Filter_Content_1.SetActive(false);
                MainArtWorkList_Filter_Content_Mask.SetActive(false);
                break;
            case "MainArtWorkList_Filter_Btn_2":
                {
                    // Each filter button is a toggle. If any panel is open it closes everything,
                    // otherwise it opens its own panel and hides the other, so pressing button 1
                    // while panel 2 is open closes panel 2 without opening panel 1.
                    if (MainArtWorkList_Filter_Content_Mask.activeSelf)
                    {
                        MainArtWorkList_Filter_Content_2.SetActive(false);
                        MainArtWorkList_Filter_Content_1.SetActive(false);
                        MainArtWorkList_Filter_Content_Mask.SetActive(false);
                    }
                    else
                    {
                        MainArtWorkList_Filter_Content_Mask.SetActive(true);
                        MainArtWorkList_Filter_Content_2.SetActive(true);
                        MainArtWorkList_Filter_Content_1.SetActive(false);
                    }
                }
                break;
            case "MainArtWorkList_Filter_Btn_1":
                {
                    if (MainArtWorkList_Filter_Content_Mask.activeSelf)
                    {
                        MainArtWorkList_Filter_Content_2.SetActive(false);
                        MainArtWorkList_Filter_Content_1.SetActive(false);
                        MainArtWorkList_Filter_Content_Mask.SetActive(false);
                    }
                    else
                    {
                        MainArtWorkList_Filter_Content_Mask.SetActive(true);
                        MainArtWorkList_Filter_Content_2.SetActive(false);
                        MainArtWorkList_Filter_Content_1.SetActive(true);
                    }
                }
                break;
            case "UIHome_SearchBtn":
                UIManager.GetInstance().HideWindow(WindowID.WindowID_Home);
                UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu);
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIGlobalSearch);
                break;
            case "UIHome_ScanBtn":
                // The AR camera is opened before the scan window, and UIScan is given Home as the
                // window to return to.
                GameUtility.OpenARCamera(true);
                UIManager.GetInstance().HideWindow(WindowID.WindowID_Home);
                UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu);
                UIScan overLayInfo = (UIScan) UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIScan);
                overLayInfo.SetReturnWindow(WindowID.WindowID_Home, true);
                break;
            case "UIHome_ARBtn":
                // When InfantId is "-1", the login window is shown instead of the side-line
                // window.
                if (ConfigManager.GetInstance().obj.InfantId == "-1")
                {
                    UIManager.GetInstance().ShowWindow(WindowID.WindowID_Login);
                    UIManager.GetInstance().HideWindow(WindowID.WindowID_Home);
                    UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu);
                    break;
                }
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_UISideLine);
                UIManager.GetInstance().HideWindow(WindowID.WindowID_Home);
                UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu);
                break;
        }
    }

    /// <summary>
    /// 页面关闭时调用
    /// </summary>
    public override void OnUIHide()
    {
        // The message box is hidden only if an instance named "UIMessageBox(Clone)" exists in the
        // scene.
        if (GameObject.Find("UIMessageBox(Clone)"))
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_MessageBox);
        }
        else
        {
        }
    }

    /// <summary>
    /// 页面激活时调用
    /// </summary>
    public override void OnUIShow()
    {
        // Writes 0 to the shared static CurrentMenuIndex each time this window is shown.
        GlbUIControl.CurrentMenuIndex = 0;
    }

    /// <summary>
    /// 在Scroll View中加载数据
    /// </summary>
    public void LoadMainArtWorkList(Action action = null)
    {
        // Page 1 starts a new list, and every later page appends to the existing rows.
        if (pageIndex == 1 && h5WorkList.Count > 0)
        {
            h5WorkList.Clear();
            h5WorkList = new List<H5WorkListItem>();
        }
        string infantId = ConfigManager.GetInstance().obj.InfantId;
        // With an empty InfantId no request is sent and action never runs.
        if (infantId == string.Empty)
        {
            return;
        }
        ArtWorkList req = new ArtWorkList();
        req.PageSize = pageSize;
        req.PageIndex = pageIndex;
        req.CreativeThemeId = creativeThemeId;
        req.SortType = sortType;
        req.InfantId = Int32.Parse(infantId);
        // Both the non-OK branch and the failure callback end in LoadMoreFailed. That call only
        // has an effect while a load-more is pending.
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_GetOrganH5WorkList, req,
            (JSONNode N) =>
            {
                string Message = (string) N["Message"];
                if (Message == "OK")
                {
                    // Paging fields take the server's values. For example, a reply with PageIndex
                    // 3 and TotalPages 5 still allows load-more, until pageIndex reaches 5.
                    pageIndex = N["Data"]["PageIndex"].AsInt;
                    pageSize = N["Data"]["PageSize"].AsInt;
                    pageCount = N["Data"]["TotalPages"].AsInt;
                    totalCount = N["Data"]["TotalCount"].AsInt;
                    int itemCount = N["Data"]["Rows"].Count;
                    Debug.Log("RectPostMsgOK Count:" + itemCount);
                    for (int i = 0; i < itemCount; i++)
                    {
                        JSONNode jsonNode = N["Data"]["Rows"][i];
                        H5WorkListItem item = new H5WorkListItem();
                        item.Id = jsonNode["Id"].AsInt;
                        item.Thumb = jsonNode["Thumb"].Value;
                        item.Name = jsonNode["Name"].Value;
                        item.AddUser = jsonNode["AddUser"].Value;
                        item.Describ = jsonNode["Describ"].Value;
                        item.CourseTitle = jsonNode["CourseTitle"].Value;
                        item.CourseLevels = jsonNode["CourseLevels"].Value;
                        item.AddDateTime = GameUtility.ToDateOrNull(jsonNode["AddDateTime"].Value);
                        item.Avatar = jsonNode["Avatar"].Value;
                        item.OrganName = jsonNode["OrganName"].Value;
                        item.CollectionCount = jsonNode["CollectionCount"].AsInt;
                        item.LikeCount = jsonNode["LikeCount"].AsInt;
                        item.ReadCount = jsonNode["ReadCount"].AsInt;
                        item.CollectionInfantCount = jsonNode["CollectionInfantCount"].AsInt;
                        item.LikeInfantCount = jsonNode["LikeInfantCount"].AsInt;
                        item.VideoURL = jsonNode["VideoURL"].Value;
                        item.CreativeTheme = jsonNode["CreativeTheme"].Value;
                        item.IsCreativeLibrary = jsonNode["IsCreativeLibrary"].AsInt;
                        item.IsFeatured = jsonNode["IsFeatured"].AsInt;
                        // Rows are appended in response order, after any rows from earlier pages.
                        h5WorkList.Add(item);
                    }
                    // The empty placeholder reflects the total loaded count, not just this page.
                    if (h5WorkTotalCount == 0)
                    {
                        MainArtWork_Empty.SetActive(true);
                    }
                    else if (MainArtWork_Empty.activeSelf)
                    {
                        MainArtWork_Empty.SetActive(false);
                    }
                    // action runs only after a reply with Message "OK" has been merged into
                    // h5WorkList.
                    if (action != null)
                    {
                        action();
                    }
                }
                else
                {
                    LoadMoreFailed();
                }
            }, true, string.Empty, n => { Debug.Log("Fail parser"); LoadMoreFailed(); }, API_VER.VER_11));
    }

    LoopListViewItem OnGetWorkItemByIndex(LoopListView listView, int index)
    {

        // The list view may ask for indices outside the data; returning null tells it there is no
        // row there.
        if (index < 0)
        {
            return null;
        }
        // Building a row with an index above 6 turns banner auto-play off.
        if (index > 6 && bannerAutoPlay)
        {
            bannerAutoPlay = false;
        }
        else if (pageIndex <= 6 && !bannerAutoPlay)
        {
            bannerAutoPlay = true;
        }
        LoopListViewItem item = null;

        // Index h5WorkTotalCount is the extra row added when the list was sized to count + 1.
        if (index == h5WorkTotalCount)
        {
            item = listView.NewListViewItem("LoadMoreItem");
            UpdateLoadingTip(item);
            return item;
        }

        H5WorkListItem itemData;
        if (index < 0 || index >= h5WorkTotalCount)
        {
            itemData = null;
        }
        else
        {
            itemData = h5WorkList[index];
        }

        // A null item here means index is past the loaded data, and the list treats it as the end.
        if (itemData == null)
        {
            return null;
        }
        item = listView.NewListViewItem("IndexWorkItem");
        UIIndexWorkItem itemScript = item.GetComponent<UIIndexWorkItem>();
        if (item.IsInitHandlerCalled == false)
        {
            item.IsInitHandlerCalled = true;
        }
        // Only the last data row gets Padding 0.
        if (index == h5WorkTotalCount - 1)
        {
            item.Padding = 0;
        }
        // Rows are recycled, so the data and the click handler are set again on every call. That
        // way the handler always opens the row's current itemData.
        itemScript.SetInit(itemData);
        ClickEventListener ceventListener = ClickEventListener.Get(itemScript.gameObject);
        ceventListener.SetClickEventHandler((GameObject obj) =>
        {
            ShowH5(itemData.Id);
            //浏览的次数加1
            itemScript.lookNumber.text = (GameUtility.ToInt(itemScript.lookNumber.text, 0) + 1).ToString();
        });
        return item;
    }

    void UpdateLoadingTip(LoopListViewItem item)
    {
        if (item == null)
        {
            return;
        }
        UILoadMoreItem itemComp = item.GetComponent<UILoadMoreItem>();
        if (itemComp != null)
        {
            // In None the tip is collapsed to height 0 so it takes no space. WaitRelease shows the
            // arrow and WaitLoad shows the spinner, both at loadMoreTipItemHeight.
            if (loadMoreTipStatus == LoadMoreTipStatus.None)
            {
                itemComp.mRoot.SetActive(false);
                item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
            }
            else if (loadMoreTipStatus == LoadMoreTipStatus.WaitRelease)
            {
                itemComp.mRoot.SetActive(true);
                itemComp.mText.text = "加载更多";
                itemComp.mArrow.SetActive(true);
                itemComp.mLoading.SetActive(false);
                item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, loadMoreTipItemHeight);
            }
            else if (loadMoreTipStatus == LoadMoreTipStatus.WaitLoad)
            {
                itemComp.mRoot.SetActive(true);
                itemComp.mArrow.SetActive(false);
                itemComp.mLoading.SetActive(true);
                itemComp.mText.text = "加载中 ...";
                item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, loadMoreTipItemHeight);
            }
        }
    }

    void OnWorkBeginDrag()
    {
    }

    void OnWorkDraging()
    {
        if (mainLoopListView.ShownItemCount == 0)
        {
            return;
        }
        // Nothing happens while a page is loading (WaitLoad); only None and WaitRelease can switch
        // back and forth during a drag.
        if (!(loadMoreTipStatus == LoadMoreTipStatus.None ||
              loadMoreTipStatus == LoadMoreTipStatus.WaitRelease))
        {
            return;
        }
        // Both the tip row and the last data row must be on screen, so only a drag at the bottom
        // of the list can arm a load.
        LoopListViewItem loadMoreTipItem = mainLoopListView.GetShownItemByItemIndex(h5WorkTotalCount);
        if (loadMoreTipItem == null)
        {
            return;
        }
        LoopListViewItem lastDataItem = mainLoopListView.GetShownItemByItemIndex(h5WorkTotalCount - 1);
        if (lastDataItem == null)
        {
            return;
        }
        // Stops once the last page is loaded. pageCount 0 means no page count has been received
        // yet.
        if (pageCount > 0 && pageIndex >= pageCount)
        {
            return;
        }
        // With a 1000-unit viewport, a pos of -850 gives 150, below the 200 threshold, so the
        // state stays or returns to None. A pos of -780 gives 220 and arms WaitRelease.
        float pos = mainLoopListView.GetItemCornerPosInViewPort(lastDataItem, ItemCornerEnum.LeftBottom).y;
        if ((pos + mainLoopListView.ViewPortSize) >= loadMoreTipItemHeight)
        {
            // Changes happen only between None and WaitRelease, so UpdateLoadingTip runs once per
            // change and not on every drag frame.
            if (loadMoreTipStatus != LoadMoreTipStatus.None)
            {
                return;
            }
            loadMoreTipStatus = LoadMoreTipStatus.WaitRelease;
            UpdateLoadingTip(loadMoreTipItem);
        }
        else
        {
            if (loadMoreTipStatus != LoadMoreTipStatus.WaitRelease)
            {
                return;
            }
            loadMoreTipStatus = LoadMoreTipStatus.None;
            UpdateLoadingTip(loadMoreTipItem);
        }
    }

    private void OnWorkEndDrag()
    {
        if (mainLoopListView.ShownItemCount == 0)
        {
            return;
        }
        if (!(loadMoreTipStatus == LoadMoreTipStatus.None ||
              loadMoreTipStatus == LoadMoreTipStatus.WaitRelease))
        {
            return;
        }
        LoopListViewItem loadMoreTipItem = mainLoopListView.GetShownItemByItemIndex(h5WorkTotalCount);
        if (loadMoreTipItem == null)
        {
            return;
        }
        // The tip row may have been resized by UpdateLoadingTip, so the list view recomputes its
        // layout before the state is checked.
        mainLoopListView.OnItemSizeChanged(loadMoreTipItem.ItemIndex);
        if (loadMoreTipStatus != LoadMoreTipStatus.WaitRelease)
        {
            return;
        }
        // The state moves to WaitLoad before the request is sent, so further drags are ignored
        // until the request ends.
        loadMoreTipStatus = LoadMoreTipStatus.WaitLoad;
        UpdateLoadingTip(loadMoreTipItem);
        // Raised before the request so the request asks for the next page. LoadMoreFailed lowers
        // it again if the request fails.
        pageIndex++;
        LoadMainArtWorkList(() =>
        {
            if (mainLoopListView.ShownItemCount == 0)
            {
                return;
            }
            if (loadMoreTipStatus == LoadMoreTipStatus.WaitLoad)
            {
                // After 0.3 seconds the tip is reset to None and the list grows to the new count +
                // 1, with false passed here where Refresh passes true.
                StartCoroutine(GameUtility.DelayToInvokeDo(() =>
                {
                    loadMoreTipStatus = LoadMoreTipStatus.None;
                    mainLoopListView.SetListItemCount(h5WorkTotalCount + 1, false);
                    mainLoopListView.RefreshAllShownItem();
                }, 0.3f));
            }
        });
    }

    /// <summary>
    /// 加载更多失败：退回页码，收起加载提示，可再次上拉加载
    /// </summary>
    void LoadMoreFailed()
    {
        // Only a pending load-more is rolled back. For example, pageIndex 4 becomes 3, so the next
        // release asks for page 4 again.
        if (loadMoreTipStatus == LoadMoreTipStatus.WaitLoad)
        {
            pageIndex--;
            loadMoreTipStatus = LoadMoreTipStatus.None;
            mainLoopListView.RefreshAllShownItem();
        }
    }

    /// <summary>
    /// Incremented once per banner received. It sizes the banner list, bounds the banner callbacks
    /// and sets how many dots are created.
    /// </summary>
    private int bannerPageCount;
    UIMainMenu mainMenu;

    /// <summary>
    /// 加载Banner数据
    /// </summary>
    /// <param name="action">Action.</param>
    public void LoadBanners(Action action = null)
    {
        // Banners are stored in CourseManager, so its items are cleared before refilling.
        if (CourseManager.GetInstance().GetCount() > 0)
        {
            CourseManager.GetInstance().GetAll().Clear();
        }
        IndexBanner req = new IndexBanner();
        req.InfantId = GameUtility.ToInt(ConfigManager.GetInstance().obj.InfantId, -1);
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_GetBanners, req, (JSONNode N) =>
        {
            string Message = (string) N["Message"];
            if (Message == "OK")
            {
                int count = N["Data"].Count;
                Course showItem = null;
                for (int i = 0; i < count; i++)
                {
                    int bannerId = N["Data"][i]["ID"].AsInt;
                    string imageUrl = (string) N["Data"][i]["ImageUrl"];
                    string url = (string) N["Data"][i]["Url"];
                    int bannerType = N["Data"][i]["Type"].AsInt;
                    string title = (string) N["Data"][i]["Title"];
                    string dec = (string) N["Data"][i]["Description"];
                    // For Type 1 banners, the URL is rebuilt from ArtworkUrl with the banner id,
                    // InfantId and URL-escaped KidName. Clicking such a banner opens the work
                    // preview by id instead.
                    if (bannerType == 1)
                    {
                        string Infant_ID = ConfigManager.GetInstance().obj.InfantId;
                        string Infant_Name = WWW.EscapeURL(ConfigManager.GetInstance().obj.KidName);
                        url = string.Format(HTTPClient.GetInstance().ArtworkUrl, bannerId, Infant_ID, Infant_Name);
                    }
                    showItem = new Course();
                    showItem.id = bannerId;
                    showItem.title_Info = title;
                    showItem.contents_Info = dec;
                    showItem.thunb_Info = imageUrl;
                    showItem.doc_TimeInfo = string.Empty;
                    showItem.intro_Info = url;
                    showItem.bannerType = bannerType;
                    // Stored under the loop index, which OnGetBannerItemByIndex reads back with
                    // GetAll()[index].
                    CourseManager.GetInstance().Additem(i, showItem);
                    bannerPageCount++;
                }

                // The callback runs only on an OK reply, after all banners are stored and counted.
                if (action != null)
                {
                    action();
                }
            }
        }, false, string.Empty, n => { Debug.Log("Fail parser"); }, API_VER.VER_11));
    }

    private LoopListView bannerLoopListView;
    /// <summary>
    /// One indicator dot per banner. OnBannerSnapNearestChanged keeps exactly one dot showing its
    /// active image.
    /// </summary>
    private class DotElem
    {
        public GameObject mDotElemRoot;
        public GameObject mDotDefault;
        public GameObject mDotActive;
    }

    private Transform dotsRootObj;
    private List<DotElem> dotElemList = new List<DotElem>();

    private void InitBannerDots()
    {
        // The dotItem template is cloned once per banner and each clone is switched on.
        GameObject dotObjTemp = dotsRootObj.Find("dotItem").gameObject;
        for (int i = 0; i < bannerPageCount; i++)
        {
            GameObject dot = GameObject.Instantiate(dotObjTemp, Vector3.zero, Quaternion.identity);
            dot.SetActive(true);
            dot.name = "dot_" + i;
            Transform tfRoot = dot.transform;
            tfRoot.SetParent(dotsRootObj);
            tfRoot.localScale = Vector3.one;
            tfRoot.localEulerAngles = Vector3.zero;
            // Dots are 50 units apart, so dot i sits at x = i * 50.
            tfRoot.localPosition = new Vector3(i*50, 0, 0);
            DotElem elem = new DotElem();
            elem.mDotElemRoot = dot;
            elem.mDotDefault = tfRoot.Find("dot_default").gameObject;
            elem.mDotActive = tfRoot.Find("dot_active").gameObject;
            dotElemList.Add(elem);
        }
        float w = bannerPageCount * 50;
        // Centres the dot row. For example, 4 banners give w = 200, and a 750-wide viewport gives
        // r = 275 for the root's x.
        float r = (bannerLoopListView.ViewPortWidth - w) / 2;
        Vector3 pos = dotsRootObj.localPosition;
        dotsRootObj.localPosition = new Vector3(r,pos.y,pos.z);
    }

    void OnBannerSnapNearestChanged(LoopListView listView, LoopListViewItem item)
    {
        int dotIndex = bannerLoopListView.CurSnapNearestItemIndex;
        // Indices outside the banners or the created dots are ignored, so a snap before
        // InitBannerDots finishes changes nothing.
        if (dotIndex < 0 || dotIndex >= bannerPageCount)
        {
            return;
        }
        int dotElemCount = dotElemList.Count;
        if (dotIndex >= dotElemCount)
        {
            return;
        }
        // Each dot shows its default image except the one at the nearest snap index, which shows
        // its active image.
        for (int i =0; i <dotElemCount; ++i)
        {
            DotElem tempElem = dotElemList[i];
            if (i != dotIndex)
            {
                tempElem.mDotDefault.SetActive(true);
                tempElem.mDotActive.SetActive(false);
            }
            else
            {
                tempElem.mDotDefault.SetActive(false);
                tempElem.mDotActive.SetActive(true);
            }
        }
    }

    /// <summary>
    /// This pageIndex parameter is the banner index; it hides the list's paging field of the same
    /// name.
    /// </summary>
    LoopListViewItem OnGetBannerItemByIndex(LoopListView listView, int pageIndex)
    {
        if (pageIndex< 0 || pageIndex >= bannerPageCount)
        {
            return null;
        }
        LoopListViewItem item = listView.NewListViewItem("BannerItem");
        CourseWork banner = item.GetComponent<CourseWork>();
        // Reads the Course that LoadBanners stored under this index.
        Course itemData = CourseManager.GetInstance().GetAll()[pageIndex];
        if (item.IsInitHandlerCalled == false)
        {
            item.IsInitHandlerCalled = true;
        }
        banner.SetID(itemData.id);
        banner.SetText(itemData.title_Info, itemData.contents_Info, string.Empty, itemData.bannerType,
            itemData.intro_Info);
        banner.SetImg(itemData.thunb_Info);
        ClickEventListener ceventListener = ClickEventListener.Get(banner.gameObject);
        ceventListener.SetClickEventHandler((GameObject obj) =>
        {
            // Type 1 banners open the work preview by id. All other types hide Home and the menu
            // and open the stored URL in a portrait web view that returns to Home.
            if (itemData.bannerType == 1)
            {
                ShowH5(itemData.id);
            }
            else
            {
                UIManager.GetInstance().HideWindow(WindowID.WindowID_Home);
                UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu);
                UIShowWebView showWebView  =
                (UIShowWebView) UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIShowWebView);
                showWebView.SetReturnWindowId(WindowID.WindowID_Home);
                showWebView.DoView(itemData.intro_Info, "创客新闻", ScreenOrientation.Portrait, true, true);
            }
        });
        return item;
    }

    /// <summary>
    /// The work-list row callback switches this flag, and Update checks it before advancing the
    /// banner.
    /// </summary>
    bool bannerAutoPlay = true;
    /// <summary>
    /// Seconds left before the next automatic slide. Update counts it down by Time.deltaTime.
    /// </summary>
    private float waitLoadTime;
    /// <summary>
    /// Delay between automatic slides, in seconds.
    /// </summary>
    private float loadDelayTime = 3;
    /// <summary>
    /// True while the auto-play countdown runs. It is off during a banner drag.
    /// </summary>
    bool isWaitLoad = false;

    void OnBannerBeginDrag()
    {
        // Pauses auto-play for as long as the user drags the banner.
        isWaitLoad = false;
    }

    void OnBannerDraging()
    {

    }

    void OnBannerEndDrag()
    {
        // Restarts the full countdown, so the next automatic slide comes 3 seconds after the user
        // lets go.
        waitLoadTime = loadDelayTime;
        isWaitLoad = true;
        Vector2 velocity = bannerLoopListView.ScrollRect.velocity;
        //获取最近的item
        int nearestIndex = bannerLoopListView.CurSnapNearestItemIndex;
        LoopListViewItem nearestItem = bannerLoopListView.GetShownItemByItemIndex(nearestIndex);
        if (nearestItem == null)
        {
            // If the nearest banner isn't on screen, pending snap data is cleared and no target is
            // set.
            bannerLoopListView.ClearSnapData();
            return;
        }
        // A slow release (horizontal speed under 50) snaps back to the nearest banner.
        if (Mathf.Abs(velocity.x) < 50)
        {
            bannerLoopListView.SetSnapTargetItemIndex(nearestIndex);
            return;
        }
        Vector3 pos = bannerLoopListView.GetItemCornerPosInViewPort(nearestItem, ItemCornerEnum.LeftTop);
        // On a fast release, a positive x velocity targets the previous banner unless the nearest
        // banner's left edge is already left of 0, where it stays. A negative velocity targets the
        // next one unless that edge is right of 0. At exactly 0, the banner always moves one step
        // in the direction of the velocity.
        if (pos.x > 0)
        {
            if (velocity.x > 0)
            {
                bannerLoopListView.SetSnapTargetItemIndex(nearestIndex - 1);
            }
            else
            {
                bannerLoopListView.SetSnapTargetItemIndex(nearestIndex);
            }
        }
        else if (pos.x < 0)
        {
            if (velocity.x > 0)
            {
                bannerLoopListView.SetSnapTargetItemIndex(nearestIndex);
            }
            else
            {
                bannerLoopListView.SetSnapTargetItemIndex(nearestIndex + 1);
            }
        }
        else
        {
            if (velocity.x > 0)
            {
                bannerLoopListView.SetSnapTargetItemIndex(nearestIndex - 1);
            }
            else
            {
                bannerLoopListView.SetSnapTargetItemIndex(nearestIndex + 1);
            }
        }
    }

    private void ShowUrl(int id)
    {
        // Opens the news window with NewUrl formatted from the id, InfantId and URL-escaped
        // KidName, but only if the window was returned.
        UINews uiNews = (UINews) UIManager.GetInstance().ShowWindow(WindowID.WindowID_UINews);
        if (uiNews)
        {
            string Infant_ID = ConfigManager.GetInstance().obj.InfantId;
            string Infant_Name = WWW.EscapeURL(ConfigManager.GetInstance().obj.KidName);
            string Url = string.Format(HTTPClient.GetInstance().NewUrl, id, Infant_ID, Infant_Name);
            uiNews.DoView(Url, "创客新闻", true);
        }
    }

    private void ShowH5(int id)
    {
        // Opens the work preview for the given id, with Home as the window to return to.
        UIPreView uiView =
            (UIPreView) UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIPreView);
        uiView.DoView(id, WindowID.WindowID_Home, true, string.Empty);
    }

    /// <summary>
    /// 为筛选菜单绑定响应事件
    /// </summary>
    /// <param name="Filter"></param>
    private void FilterItemBindClick(GameObject Filter)
    {
        // Every direct child of the panel gets the same handler. The handler works out which item
        // was pressed from the child's name.
        Transform Content = Filter.transform;
        if (Content != null)
        {
            for (int i = 0; i < Content.childCount; i++)
            {
                Transform tmp = Content.GetChild(i);
                UIEventListener.Get(tmp.gameObject).onClick = FilterLevelItemEvent;
            }
        }
    }

    private void FilterLevelItemEvent(GameObject button)
    {
        int thisId = 0;
        // The id is the part after the first underscore: "UIIndexFilterItem_12" gives 12. If
        // parsing fails, thisId stays 0 and acts like the default item.
        int.TryParse(button.name.Split('_')[1], out thisId);
        Transform ParentM = button.transform.parent;
        // Every sibling is unchecked first and then the clicked item is checked, so one item per
        // panel shows as checked. Each child needs Item_Text and Item_Text_Checked children.
        for (int i = 0; i < ParentM.childCount; i++)
        {
            Transform tmp = ParentM.GetChild(i);
            GameObject text = tmp.Find("Item_Text").gameObject;
            GameObject textBlue = tmp.Find("Item_Text_Checked").gameObject;
            text.SetActive(true);
            textBlue.SetActive(false);
        }
        GameObject thisText = button.transform.Find("Item_Text").gameObject;
        GameObject thisTextBlue = button.transform.Find("Item_Text_Checked").gameObject;
        thisText.SetActive(false);
        thisTextBlue.SetActive(true);
        // The checked label's text is copied onto the filter button when a non-default item is
        // chosen.
        string itemText = thisTextBlue.GetComponent<Text>().text;

        // Choosing an item closes both panels and the mask, the same as a mask click.
        MainArtWorkList_Filter_Content_2.SetActive(false);
        MainArtWorkList_Filter_Content_1.SetActive(false);
        MainArtWorkList_Filter_Content_Mask.SetActive(false);
        string ParentMname = ParentM.gameObject.name;
        // A positive id shows the blue button labelled with the item and stores the id. An id of 0
        // shows the default button and stores 0. The parent's name decides whether creativeThemeId
        // or sortType changes.
        if (thisId > 0)
        {
            if (ParentMname == "MainArtWorkList_Filter_Content_2")
            {
                MainArtWorkList_Filter_Btn_2_Default.SetActive(false);
                MainArtWorkList_Filter_Btn_2_Blue.SetActive(true);
                Text blueText = GameUtility.FindDeepChild<Text>(MainArtWorkList_Filter_Btn_2_Blue, "Text");
                blueText.text = itemText;
                creativeThemeId = thisId;
            }
            else if (ParentMname == "MainArtWorkList_Filter_Content_1")
            {
                MainArtWorkList_Filter_Btn_1_Default.SetActive(false);
                MainArtWorkList_Filter_Btn_1_Blue.SetActive(true);
                Text blueText = GameUtility.FindDeepChild<Text>(MainArtWorkList_Filter_Btn_1_Blue, "Text");
                blueText.text = itemText;
                sortType = thisId;
            }
        }
        else
        {
            if (ParentMname == "MainArtWorkList_Filter_Content_2")
            {
                MainArtWorkList_Filter_Btn_2_Default.SetActive(true);
                MainArtWorkList_Filter_Btn_2_Blue.SetActive(false);
                creativeThemeId = thisId;
            }
            else if (ParentMname == "MainArtWorkList_Filter_Content_1")
            {
                MainArtWorkList_Filter_Btn_1_Default.SetActive(true);
                MainArtWorkList_Filter_Btn_1_Blue.SetActive(false);
                sortType = thisId;
            }
        }
        // A filter change restarts at page 1, so the list is replaced with results for the new
        // filter.
        pageIndex = 1;
        LoadMainArtWorkList(() =>
        {
            mainLoopListView.SetListItemCount(h5WorkTotalCount + 1, false);
            mainLoopListView.RefreshAllShownItem();
        });
    }

    /// <summary>
    /// 加载筛选列表
    /// </summary>
    private void LoadCreativeThemeFilter()
    {
        // No request object is sent for this call.
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_GetH5WorkCreativeTheme, null,
            (JSONNode N) =>
            {
                string Message = (string) N["Message"];
                if (Message == "OK")
                {
                    int nCount = N["Data"].Count;
                    for (int i = 0; i < nCount; i++)
                    {
                        JSONNode jsonNode = N["Data"][i];
                        int id = jsonNode["Id"].AsInt;
                        string name = jsonNode["Name"].Value;
                        // The item prefab is loaded from Resources once for each theme in the
                        // reply.
                        string resPrefabPath = UIResourceDefine.UIPrefabPath + "UIIndexFilterItem";
                        GameObject tempItem = Resources.Load<GameObject>(resPrefabPath);
                        GameObject filterItem = Object.Instantiate(tempItem, Vector3.zero, Quaternion.identity);
                        // The id is put into the name for FilterLevelItemEvent to parse back.
                        filterItem.name = "UIIndexFilterItem_" + id;
                        UIIndexFilterItem uIIndexFilterItem = filterItem.GetComponent<UIIndexFilterItem>();
                        uIIndexFilterItem.setInit(id, name);
                        filterItem.transform.SetParent(MainArtWorkList_Filter_Content_2.transform);
                        filterItem.transform.localScale = Vector3.one;
                    }
                    // Panel height is 110 per child, counting any children already there. For
                    // example, 5 children give a height of 550.
                    int childNum = MainArtWorkList_Filter_Content_2.transform.childCount;
                    MainArtWorkList_Filter_Content_2.GetComponent<RectTransform>().sizeDelta =
                        new Vector2(MainArtWorkList_Filter_Content_2.transform.GetComponent<RectTransform>()
                            .sizeDelta.x,
                            childNum * 110);
                    // Binding happens after the items are created, because FilterItemBindClick
                    // only reaches the children that exist at the time of the call.
                    FilterItemBindClick(MainArtWorkList_Filter_Content_2);
                }
            }, false, string.Empty, n => { Debug.Log("Fail parser"); }, API_VER.VER_11));
    }

    //手势滑动
    private void OnSwipe(SwipeGesture gesture)
    {
        Debug.Log("SwipeGesture gesture detected at " + gesture.Position + ". It was sent by " +
                  gesture.Recognizer.name);
        Vector2 move = gesture.Move;
        float velocity = gesture.Velocity;
        FingerGestures.SwipeDirection direction = gesture.Direction;
        Debug.Log("OnSwipe,move=" + move  + ",velocity=" + velocity +",direction="+ direction);
        if (direction == FingerGestures.SwipeDirection.Down)
        {
        }
    }

    

    /// <summary>
    /// The first application-tips poll happens 0.1 seconds after polling is allowed. Each later
    /// poll waits the 600 seconds set below.
    /// </summary>
    private float getApplicationTipsLoadTime = 0.1f;
    private void Update()
    {
        //首页滚动
        if (bannerAutoPlay && isWaitLoad)
        {
            // The wrap bound is the number of dots, which InitBannerDots made equal to
            // bannerPageCount.
            int bannerCount = dotElemList.Count;
            waitLoadTime -= Time.deltaTime;
            if (waitLoadTime <= 0)
            {
                int newIndex = bannerLoopListView.CurSnapNearestItemIndex;
                newIndex++;
                // At the end it jumps back to the first banner. For example, with 3 banners and
                // nearest index 2, newIndex is 3, so the list moves to 0; otherwise it snaps to
                // the next banner.
                if (newIndex >= bannerCount)
                {
                    bannerLoopListView.MovePanelToItemIndex(0, 0);
                }
                else
                {
                    bannerLoopListView.SetSnapTargetItemIndex(newIndex);
                }
                // isWaitLoad stays true, so slides keep coming every loadDelayTime seconds until a
                // drag or a deep scroll stops them.
                waitLoadTime = loadDelayTime;
                isWaitLoad = true;
            }
        }

        //引导层出现的时候，暂时先不弹出
        if (ConfigManager.GetInstance().obj.CourseReceiveStatus == 0 || ConfigManager.GetInstance().obj.CourseReceiveStatus == -1)
        {
            // While CourseReceiveStatus is 0 or -1 and the main menu's GuideMask is visible, the
            // countdown is paused and no tips are requested.
            if (mainMenu)
            {
                GameObject guideMask = GameUtility.FindDeepChild(mainMenu.gameObject, "GuideMask").gameObject;
                if (guideMask != null && guideMask.activeSelf)
                {
                    return;
                }
            }
            getApplicationTipsLoadTime -= Time.deltaTime;
            if (getApplicationTipsLoadTime <= 0)
            {
                // When the poll returns, status 0 shows the course-receive window unless AccountId
                // is "57", where it is hidden. Status 1 saves the config instead.
                ConfigManager.GetInstance().GetApplicationTips(this, () =>
                {
                    if (ConfigManager.GetInstance().obj.CourseReceiveStatus == 0)
                    {
                        //如果是APP审核账号，不弹出领取课程
                        if (ConfigManager.GetInstance().obj.AccountId == "57")
                        {
                            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIReceiveCourseTips);
                        }
                        else
                        {
                            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIReceiveCourseTips);
                        }
                    }
                    else if (ConfigManager.GetInstance().obj.CourseReceiveStatus == 1)
                    {
                        ConfigManager.GetInstance().Save();
                    }
                });
                // 60 * 10 = 600 seconds until the next poll.
                getApplicationTipsLoadTime = 60 * 10;
            }
        }
    }
}
