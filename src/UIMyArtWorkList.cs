/*
 * Shows the user's H5 art works as a paged, pull-to-load-more list built on a SuperScrollView
 * LoopListView. Awake wires the buttons and finds the list, and Start fetches page 1 before it
 * initializes the view. The view is sized to the number of works plus one, and the extra last
 * index is a load-more tip. Dragging past the end moves loadMoreTipStatus from None to
 * WaitRelease; releasing sets WaitLoad, requests the next page into the shared h5WorkList and
 * resizes the view. Edit mode and DeleteViewItem both act on that same list and on the items the
 * view shows.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using PriveRia;
using SimpleJSON;
using SuperScrollView;
using System;

public class UIMyArtWorkList : UIBaseWindow
{   
    [HideInInspector]
    public GlobalControl glb_Control;
    public GameObject No_Message_Panel;
    public GameObject Go_Public_Btn;
    public GameObject UIMyArtWorkList_EditBtn;
    public GameObject CreativeLibraryTips;
    public Text prizeShowTitle;
    public bool isShowPrizeTips = false;
    /// <summary>
    /// Loaded works in server order, with each new page appended; list view index i shows element
    /// i.
    /// </summary>
    private List<MyH5WorkListItem> h5WorkList;

    /// <summary>
    /// The 1-based page of the last request: it is overwritten from each successful reply, raised
    /// by one before a load more and lowered again by LoadMoreFailed.
    /// </summary>
    private int pageIndex = 1;
    private int pageSize = 10;
    #region View 部分

    /// <summary>
    /// The list view is sized to this value plus one so that index Count is the load-more tip.
    /// </summary>
    private int h5WorkTotalCount
    {
        get
        {
            return h5WorkList.Count;
        }
    }

    private LoopListView mainLoopListView;
    /// <summary>
    /// None hides the tip, WaitRelease shows the arrow once the user has pulled far enough, and
    /// WaitLoad shows the spinner while a request is pending.
    /// </summary>
    private LoadMoreTipStatus loadMoreTipStatus = LoadMoreTipStatus.None;
    /// <summary>
    /// Used both as the visible height of the tip and as the pull distance needed in OnViewDraging.
    /// </summary>
    private float loadMoreTipItemHeight = 200f;

    private bool isLoadMoreOrRefresh;
    private GameObject MyArtWorkList_Grid;
    /// <summary>
    /// Total pages reported by the server; while it is still 0, OnViewDraging does not treat the
    /// list as fully loaded.
    /// </summary>
    private int pageCount;
    private int totalCount;
    #endregion
    /// <summary>
    /// Passed to every item built in OnGetViewItemByIndex, so items created later follow the
    /// current mode.
    /// </summary>
    private bool isEdit;
    void Awake()
    {
        CanInvokeUpdateCheck = false;
        // All five buttons share OnClick, which dispatches on GameObject.name, so these strings
        // must match the names checked there.
        BtnOnClick("go_public_btn", OnClick);
        BtnOnClick("UIMyArtWorkList_BackBtn", OnClick);
        BtnOnClick("UIMyArtWorkList_PublishShow", OnClick);
        BtnOnClick("UIMyArtWorkList_EditBtn", OnClick);
        BtnOnClick("close_Btn", OnClick);
        // Needs a scene object named "UIManager" that carries a GlobalControl component.
        glb_Control = GameObject.Find("UIManager").GetComponent<GlobalControl>();
        mainLoopListView = GameUtility.FindDeepChild<LoopListView>(gameObject, "UIMyArtWorkList_ScrollView");
        MyArtWorkList_Grid = GameUtility.FindDeepChild(gameObject, "MyArtWorkList_Grid").gameObject;
        h5WorkList = new List<MyH5WorkListItem>();
    }


    // Use this for initialization
    void Start()
    {
        // Resets paging so the first request asks for page 1 with 10 rows.
        pageIndex = 1;
        pageSize = 10;
        pageCount = 0;
        // The view is initialized only inside the success callback, after page 1 is in h5WorkList;
        // if the id is empty or the request fails, the callback never runs.
        LoadViewList(() =>
        {
            mainLoopListView.InitListView(h5WorkTotalCount + 1, OnGetViewItemByIndex);
            mainLoopListView.mOnBeginDragAction = OnViewBeginDrag;
            mainLoopListView.mOnDragingAction = OnViewDraging;
            mainLoopListView.mOnEndDragAction = OnViewEndDrag;
        });
    }

    private static MsgHandler mf;
    public UIMyArtWorkList() : base()
    {
    }

    void OnClick(GameObject go)
    {
        if (go.name == "UIMyArtWorkList_BackBtn")
        {
            OnUIHide();
        }
        else if (go.name == "go_public_btn")
        {
            // Both publish paths open UIPublicShow; this one gives this list as the window to
            // return to, with the flag false.
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMyArtWorkList);
            UIPublicShow ui = (UIPublicShow)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIPublicShow);
            ui.SetReturnWindowId(WindowID.WindowID_UIMyArtWorkList, false);
        }
        else if(go.name == "UIMyArtWorkList_PublishShow")
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMyArtWorkList);
            UIPublicShow ui = (UIPublicShow)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIPublicShow);
            // Here the return target is the current menu window, with the flag true.
            ui.SetReturnWindowId(GlbUIControl.CurrentMenuWindowID, true);
        }
        else if(go.name == "UIMyArtWorkList_EditBtn")
        {
            // The edit button has two children, "default" and "active", and only one of them is
            // shown at a time to mirror isEdit.
            GameObject editBtn_def = GameUtility.FindDeepChild(UIMyArtWorkList_EditBtn, "default").gameObject;
            GameObject editBtn_act = GameUtility.FindDeepChild(UIMyArtWorkList_EditBtn, "active").gameObject;
            if (isEdit == true)
            {
                editBtn_def.SetActive(true);
                editBtn_act.SetActive(false);
                isEdit = false;
            }
            else
            {
                editBtn_def.SetActive(false);
                editBtn_act.SetActive(true);
                isEdit = true;
            }

            // Passing true also finds inactive items, so every item under the grid gets the new
            // mode.
            UIMyArtWorkItem[] itemBts = MyArtWorkList_Grid.GetComponentsInChildren<UIMyArtWorkItem>(true);

            foreach (UIMyArtWorkItem art in itemBts)
            {
                if (isEdit == true)
                {
                    art.WorkDeleteBtn.gameObject.SetActive(true);
                    art.IsEditing = true;
                }
                else
                {
                    art.WorkDeleteBtn.gameObject.SetActive(false);
                    art.IsEditing = false;
                }
            }
        }
        else if(go.name == "close_Btn")
        {
            CreativeLibraryTips.SetActive(false);
        }
    }

    public void LoadViewList(Action action = null)
    {
        // A reload from page 1 drops cached rows when more than one is held; otherwise new rows
        // are appended to the existing list.
        if (pageIndex == 1 && h5WorkList.Count > 1)
        {
            h5WorkList.Clear();
        }
        // With an empty id no request is sent and neither callback runs; a non-numeric id makes
        // int.Parse throw.
        string id = ConfigManager.GetInstance().obj.InfantId;
        if (id == string.Empty)
        {
            return;
        }
        MyArtWorkList msgStruct = new MyArtWorkList();
        msgStruct.PageSize = pageSize;
        msgStruct.PageIndex = pageIndex;
        msgStruct.InfantId = int.Parse(id);
        // The reply arrives later through this coroutine; the first delegate receives a parsed
        // reply and the later delegate is the failure path.
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_GetMyH5WorkList, msgStruct, delegate (JSONNode N)
            {
                String Message = (string)(N["Message"]);

                // Any Message other than "OK" goes to LoadMoreFailed, which only changes state
                // during a load more.
                if (Message == "OK")
                {
                    // Paging values come from the reply, so pageIndex reflects the page the server
                    // actually returned.
                    pageIndex = N["Data"]["PageIndex"].AsInt;
                    pageSize = N["Data"]["PageSize"].AsInt;
                    pageCount = N["Data"]["TotalPages"].AsInt;
                    totalCount = N["Data"]["TotalCount"].AsInt;
                    JSONNode data = N["Data"]["Rows"];
                    int ItemCounter = data.Count;
                    Debug.Log("RectPostMsgOK Count:" + ItemCounter);
                    // When the server flags creative-library tips, the title of the first listed
                    // work is shown between 《 and 》.
                    isShowPrizeTips = N["Data"]["CreativeLibraryTips"]["IsHasTips"].AsBool;
                    if (isShowPrizeTips)
                    {
                        prizeShowTitle.text = "《" + N["Data"]["CreativeLibraryTips"]["H5WorkTitles"][0].Value + "》";
                        CreativeLibraryTips.SetActive(true);
                    }
                    else
                    {
                        CreativeLibraryTips.SetActive(false);
                    }
                    // Rows are appended in order; for example, page 2 with page size 10 fills
                    // indices 10 to 19.
                    for (int i = 0; i < ItemCounter; ++i)
                    {
                        JSONNode row = N["Data"]["Rows"][i];
                        MyH5WorkListItem work = new MyH5WorkListItem();
                        work.Id = row["Id"].AsInt;
                        work.Thumb = row["Thumb"].Value;
                        work.Name = row["Name"].Value;
                       
                        work.AddUser = row["AddUser"].Value;
                        work.Describ = row["Describ"].Value;
                        work.CourseTitle = row["CourseTitle"].Value;
                        work.CourseLevels = row["CourseLevels"].Value;
                        // A date that gives null here is shown as an empty string in
                        // OnGetViewItemByIndex.
                        work.AddDateTime = row["AddDateTime"].Value.ToDateOrNull();
                        work.Avatar = row["Avatar"].Value;
                        work.OrganName = row["OrganName"].Value;
                        h5WorkList.Add(work);
                       // Setting this after Add still reaches the stored row, because the list
                       // holds this same object.
                       work.IsPrize = row["IsCreativeLibrary"].AsInt;

                    }
                    // An empty list shows the no-content panel and hides the edit button, since
                    // there is nothing to delete.
                    if (h5WorkTotalCount == 0)
                    {
                        No_Message_Panel.SetActive(true);
                        UIMyArtWorkList_EditBtn.SetActive(false);
                    }
                    else
                    {
                        if (No_Message_Panel.activeSelf)
                        {
                            No_Message_Panel.SetActive(false);
                        }
                        UIMyArtWorkList_EditBtn.SetActive(true);
                    }
                    //调用action去刷新UILoopHScrollView
                    if (action != null)
                    {
                        // The action runs only on an "OK" reply; Start and OnViewEndDrag use it to
                        // size or resize the view.
                        action();
                    }
             }
             else
             {
                 LoadMoreFailed();
             }
        }, true, string.Empty, delegate (JSONNode n)
        {
            Debug.Log("Fail parser");
            LoadMoreFailed();
        }, API_VER.VER_11));
    }

    /// <summary>
    /// Item provider that LoopListView calls for each index it needs to show; negative indices and
    /// indices past the tip yield null.
    /// </summary>
    private LoopListViewItem OnGetViewItemByIndex(LoopListView listView, int index)
    {
        if (index < 0)
        {
            return null;
        }

        LoopListViewItem item = null;

        // 最后一个item显示上下刷新
        if (index == h5WorkTotalCount)
        {
            item = listView.NewListViewItem("LoadMoreItem");
            UpdateLoadingTip(item);
            return item;
        }

        MyH5WorkListItem work = index < 0 || index >= h5WorkTotalCount ? null : h5WorkList[index];
        if (work == null)
        {
            return null;
        }
        item = listView.NewListViewItem("UIMyArtWorkItem");
        UIMyArtWorkItem itemScript = item.GetComponent<UIMyArtWorkItem>();
        {
            if (item.IsInitHandlerCalled == false)
            {
                item.IsInitHandlerCalled = true;
            }
        }

        // The last real work gets no spacing after it, so the tip sits directly below it.
        if (index == (h5WorkTotalCount - 1))
        {
            //最后一项
            item.Padding = 0f;
        }
       
        string AddTime = work.AddDateTime.HasValue ? work.AddDateTime.Value.ToString("yyyy-MM-dd HH:mm:ss") : string.Empty;

        // Items are recycled between indices, so every field, including the current isEdit, is
        // pushed again on each call.
        itemScript.SetInit(this, isEdit, work.Id, work.Thumb, work.Name, work.AddUser, work.CourseLevels, work.CourseTitle, work.OrganName, AddTime, work.Describ, work.IsPrize);
        item.gameObject.name = "UIMyArtWorkItem" + index;
      

        return item;
    }

    /// <summary>
    /// Sets the tip's look and height from loadMoreTipStatus; in None its height is 0, so it takes
    /// no space.
    /// </summary>
    void UpdateLoadingTip(LoopListViewItem item)
    {
        if (item == null)
        {
            return;
        }
        UILoadMoreItem itemScript = item.GetComponent<UILoadMoreItem>();
        if (itemScript != null)
        {
            if (loadMoreTipStatus == LoadMoreTipStatus.None)
            {
                itemScript.mRoot.SetActive(false);
                item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
            }
            else if (loadMoreTipStatus == LoadMoreTipStatus.WaitRelease)
            {
                itemScript.mRoot.SetActive(true);
                itemScript.mArrow.SetActive(true);
                itemScript.mLoading.SetActive(false);
                itemScript.mText.text = "加载更多";
                item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,loadMoreTipItemHeight);
            }
            else if (loadMoreTipStatus == LoadMoreTipStatus.WaitLoad)
            {
                itemScript.mRoot.SetActive(true);
                itemScript.mArrow.SetActive(false);
                itemScript.mLoading.SetActive(true);
                itemScript.mText.text = "加载中 ...";
                item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, loadMoreTipItemHeight);
            }
        }
    }

    private void OnViewBeginDrag()
    {

    }
    /// <summary>
    /// Runs repeatedly while dragging and only switches between None and WaitRelease; it does
    /// nothing while a load is in WaitLoad.
    /// </summary>
    private void OnViewDraging()
    {
        if (mainLoopListView.ShownItemCount == 0)
        {
            return;
        }
        if(loadMoreTipStatus != LoadMoreTipStatus.None && loadMoreTipStatus != LoadMoreTipStatus.WaitRelease)
        {
            return;
        }
        // Both the tip and the last work must be on screen to measure the pull.
        LoopListViewItem loadMoreItem = mainLoopListView.GetShownItemByItemIndex(h5WorkTotalCount);
        if (loadMoreItem == null)
        {
            return;
        }
        LoopListViewItem lastItem = mainLoopListView.GetShownItemByItemIndex(h5WorkTotalCount - 1);
        if (lastItem == null)
        {
            return;
        }
        // Once the last page has been loaded, pulling does nothing; for example, pageIndex 3 with
        // pageCount 3 returns here.
        if (pageCount > 0 && pageIndex >= pageCount)
        {
            //表示不能加载更多
            return;
        }
        // For example, ViewPortSize 1000 with pos -750 gives 250, which passes the 200 threshold
        // and arms WaitRelease; falling back below it returns to None.
        float pos = mainLoopListView.GetItemCornerPosInViewPort(lastItem, ItemCornerEnum.LeftBottom).y;
        if (pos + mainLoopListView.ViewPortSize >= loadMoreTipItemHeight)
        {
            if (loadMoreTipStatus != LoadMoreTipStatus.None)
            {
                return;
            }
            loadMoreTipStatus = LoadMoreTipStatus.WaitRelease;
            UpdateLoadingTip(loadMoreItem);
        }
        else
        {
            if (loadMoreTipStatus != LoadMoreTipStatus.WaitRelease)
            {
                return;
            }
            loadMoreTipStatus = LoadMoreTipStatus.None;
            UpdateLoadingTip(loadMoreItem);
        }
    }

    private void OnViewEndDrag()
    {
        if (mainLoopListView.ShownItemCount == 0)
        {
            return;
        }
        if (loadMoreTipStatus != LoadMoreTipStatus.None && loadMoreTipStatus != LoadMoreTipStatus.WaitRelease)
        {
            return;
        }
        LoopListViewItem loadMoreItem = mainLoopListView.GetShownItemByItemIndex(h5WorkTotalCount);
        if (loadMoreItem == null)
        {
            return;
        }
        // Tells the view the tip's height may have changed so the layout uses its current size.
        mainLoopListView.OnItemSizeChanged(loadMoreItem.ItemIndex);
        if (loadMoreTipStatus != LoadMoreTipStatus.WaitRelease)
        {
            return;
        }
        loadMoreTipStatus = LoadMoreTipStatus.WaitLoad;
        UpdateLoadingTip(loadMoreItem);
        // After 0.3 s the next page is requested; the callback finishes only if the state is still
        // WaitLoad, then resizes the view to works plus tip and redraws the shown items.
        StartCoroutine(GameUtility.DelayToInvokeDo(() =>
        {
            pageIndex = pageIndex + 1;
            LoadViewList(() =>
            {
                if (mainLoopListView.ShownItemCount == 0)
                {
                    return;
                }
                if (loadMoreTipStatus != LoadMoreTipStatus.WaitLoad)
                {
                    return;
                }
                loadMoreTipStatus = LoadMoreTipStatus.None;
                mainLoopListView.SetListItemCount(h5WorkTotalCount + 1, false);
                mainLoopListView.RefreshAllShownItem();
            });
        }, 0.3f));
    }

    /// <summary>
    /// 加载更多失败：退回页码，收起加载提示，可再次上拉加载
    /// </summary>
    private void LoadMoreFailed()
    {
        // For example, if loading page 3 fails, pageIndex goes back to 2 and the tip is collapsed,
        // so the next pull asks for page 3 again; a failed first load leaves everything unchanged.
        if (loadMoreTipStatus == LoadMoreTipStatus.WaitLoad)
        {
            pageIndex = pageIndex - 1;
            loadMoreTipStatus = LoadMoreTipStatus.None;
            mainLoopListView.RefreshAllShownItem();
        }
    }

    /// <summary>
    /// 删除item
    /// </summary>
    /// <param name="id"></param>
    public bool DeleteViewItem(int id)
    {
        // Removes every row with this id; when none match, it returns false and leaves the view
        // untouched.
        int count = h5WorkTotalCount;
        h5WorkList.RemoveAll(x => x.Id == id);
        //没删除掉
        if (count == h5WorkTotalCount)
        {
            return false;
        }
        // Resizes to the remaining works plus the tip, then redraws so the shown items shift up
        // into the freed index.
        mainLoopListView.SetListItemCount(h5WorkTotalCount + 1, false);
        mainLoopListView.RefreshAllShownItem();
        return true;
    }

    /// <summary>
    /// Shared by the back button and the left swipe: it hides this window and shows the side-line
    /// window.
    /// </summary>
    public override void OnUIHide()
    {
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMyArtWorkList);
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_UISideLine);
    }

    public override void OnUIShow()
    {
        
    }

    public void ClearAllItem()
    {

        // Destroy takes effect at the end of the frame, so childCount stays fixed while this loop
        // runs.
        for (int i = 0; i < MyArtWorkList_Grid.transform.childCount; ++i)
        {
            GameObject obj = MyArtWorkList_Grid.transform.GetChild(i).gameObject;

            Destroy(obj);
        }
    }

    void OnSwipe(SwipeGesture gesture)
    {
        Vector2 move = gesture.Move;
        float speed = gesture.Velocity;
        FingerGestures.SwipeDirection direction = gesture.Direction;

        // Only a left swipe reacts, closing the window the same way as the back button.
        if (direction == FingerGestures.SwipeDirection.Left)
        {
            OnUIHide();
        }
    }
}
