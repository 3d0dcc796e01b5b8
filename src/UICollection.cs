/*
 * A paged favourites list shown in a LoopListView. LoadViewList requests one page for the current
 * infant, appends its items to collectionItemList and records the server's page index, size and
 * totals. The list view always holds one more row than there are items, and that last row is a
 * load-more tip whose look follows loadMoreTipStatus. Dragging past the end moves the status from
 * None to WaitRelease; releasing starts loading the next page (WaitLoad). Success returns the
 * status to None and grows the list; failure rolls back the page index. The edit button toggles
 * the delete buttons on every item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using PriveRia;

using SimpleJSON;
using SuperScrollView;

public class UICollection : UIBaseWindow
{
    [HideInInspector]
    public GlobalControl glb_Control;
    public GameObject NoContent;

    public GameObject UICollection_Grid;
    public GameObject UICollection_EditBtn;

    /// <summary>
    /// Raw JSON nodes from every loaded page, in order; row i of the list view shows element i.
    /// </summary>
    List<JSONNode> collectionItemList;

    // mainListView
    LoopListView mainLoopListView;

    /// <summary>
    /// 上下加载显示尺寸
    /// </summary>
    float loadMoreTipItemHeight = 200;

    /// <summary>
    /// None hides the tip row, WaitRelease shows the pull prompt with an arrow, and WaitLoad shows
    /// the loading text while a page request is in progress.
    /// </summary>
    LoadMoreTipStatus loadMoreTipStatus = LoadMoreTipStatus.None;

    /// <summary>
    /// Advanced by one before a load-more request, overwritten by the server's PageIndex on
    /// success, and reduced again by LoadMoreFailed.
    /// </summary>
    int pageIndex = 1;          // 当前页码
    int pageSize = 10;          // 每页显示的数量

    bool isLoadMoreOrRefresh;

    /// <summary>
    /// TotalPages from the last reply. It is 0 until the first reply, and OnViewDraging treats 0 as
    /// no known limit.
    /// </summary>
    int pageCount;
    int totalCount;

    bool isEdit;

    public UICollection() : base(WindowChangeAnimation.Show)
    { }

    /// <summary>
    /// The number of loaded items, which is also the row index of the load-more tip.
    /// </summary>
    int collectionItemTotalCount
    {
        get
        {
            return this.collectionItemList.Count;
        }
    }

    void Awake()
    {
        CanInvokeUpdateCheck = false;
        this.NoContent = GameUtility.FindDeepChild(gameObject, "NoContent").gameObject;

        BtnOnClick("UICollection_BackBtn", new BtnHandler(OnClick));
        BtnOnClick("UICollection_EditBtn", new BtnHandler(OnClick));

        this.UICollection_EditBtn = GameUtility.FindDeepChild(gameObject, "UICollection_EditBtn").gameObject;
        this.UICollection_Grid = GameUtility.FindDeepChild(gameObject, "UICollection_Grid").gameObject;

        mainLoopListView = GameUtility.FindDeepChild<LoopListView>(gameObject, "UICollection_ScrollView");
        collectionItemList = new List<JSONNode>();
    }

    void Start()
    {
        this.pageIndex = 1;          // 当前页码
        this.pageSize = 10;          // 每页显示的数量
        this.pageCount = 0;

        this.LoadViewList(() => {

            // One extra slot holds the load-more row. The list view and its drag handlers are set
            // up only in this callback, which LoadViewList runs only when at least one item
            // exists. With an empty collection NoContent is shown and the view is never
            // initialised.
            mainLoopListView.InitListView(this.collectionItemTotalCount + 1, this.OnGetViewItemByIndex);
            // set event
            mainLoopListView.mOnBeginDragAction = this.OnViewBeginDrag;
            mainLoopListView.mOnDragingAction = this.OnViewDraging;
            mainLoopListView.mOnEndDragAction = this.OnViewEndDrag;
        });
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnClick(GameObject go)
    {
        if (go.name == "UICollection_BackBtn")
        {
            this.OnUIHide();
        }

        if (go.name == "UICollection_EditBtn")
        {
            GameObject default_go = GameUtility.FindDeepChild(this.UICollection_EditBtn, "default").gameObject;
            GameObject active_go = GameUtility.FindDeepChild(this.UICollection_EditBtn, "active").gameObject;
            // Each press flips isEdit and swaps which child of the edit button (default or active)
            // is visible.
            if (isEdit)
            {
                default_go.SetActive(true);
                active_go.SetActive(false);
                isEdit = false;
            }
            else
            {
                default_go.SetActive(false);
                active_go.SetActive(true);
                isEdit = true;
            }

            // 编辑状态！
            UICollectionItem[] childrens = this.UICollection_Grid.GetComponentsInChildren<UICollectionItem>(true);
            // Applied to every UICollectionItem under the grid, including inactive ones, according
            // to the new isEdit value.
            Array.ForEach(childrens, x =>
                {
                    if (isEdit)
                    {
                        x.collectionDeleteBtn.gameObject.SetActive(true);
                        x.IsEditing = true;
                    }
                    else
                    {
                        x.collectionDeleteBtn.gameObject.SetActive(false);
                        x.IsEditing = false;
                    }
                });
        }
    }

    /// <summary>
    /// 清除所有显示信息 .!
    /// </summary>
    public void ClearAllItem()
    {
        // Destroy is deferred to the end of the frame, so the loop visits each child once.
        for (int index = 0; index < this.UICollection_Grid.transform.childCount; ++index)
        {
            GameObject child = this.UICollection_Grid.transform.GetChild(index).gameObject;
            Destroy(child);
        }
    }

    public override void OnUIHide()
    {
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_UISideLine);
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UICollection);
    }

    public override void OnUIShow()
    {
    }

    /// <summary>
    /// Only a rightward swipe acts, closing the window; a downward swipe does nothing.
    /// </summary>
    void OnSwipe(SwipeGesture gesture)
    {
        Vector2 move = gesture.Move;
        float speed = gesture.Velocity;
        FingerGestures.SwipeDirection swipeDirection = gesture.Direction;

        if (swipeDirection == FingerGestures.SwipeDirection.Down)
        {
        }
        else if (swipeDirection == FingerGestures.SwipeDirection.Right)
        {
            this.OnUIHide();
        }
    }

    public void LoadViewList(Action action = null)
    {
        // 重新加载资源显示
        if (this.pageIndex == 1 && this.collectionItemList.Count > 1)
        {
            this.collectionItemList.Clear();
        }

        string infantId = ConfigManager.GetInstance().obj.InfantId;
        // Without an infant id no request is sent and neither callback runs. Below, int.Parse
        // throws if the id is not numeric.
        if (infantId == string.Empty)
        {
            return;
        }

        MyCollectionList _args = new MyCollectionList();
        _args.PageSize = this.pageSize;
        _args.PageIndex = this.pageIndex;
        _args.InfantId = int.Parse(infantId);
        _args.Type = 0; // 0:个人 1:机构.!

        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_InfantCollectionList, _args, (JSONNode N) =>
           {
               int returnCode = N["ReturnCode"].AsInt;
               if (returnCode == (int)EM_ReturnCode.HTTPApiCode_Success)
               {
                   // The reply's paging values replace the local ones, so the next request uses
                   // whatever PageIndex and PageSize the server returned.
                   this.pageIndex = N["Data"]["PageIndex"].AsInt;
                   this.pageSize = N["Data"]["PageSize"].AsInt;
                   this.pageCount = N["Data"]["TotalPages"].AsInt;
                   this.totalCount = N["Data"]["TotalCount"].AsInt;

                   int listItemCount = N["Data"]["InfantCollectionList"].Count;
                   for (int i = 0; i < listItemCount; ++i)
                   {
                       JSONNode collectionItem = N["Data"]["InfantCollectionList"][i];
                       this.collectionItemList.Add(collectionItem);
                   }

                   UnityEngine.Debug.LogFormat("collectionItemTotalCount--{0}", this.collectionItemTotalCount);

                   // action runs only when the list is non-empty after the new items are appended.
                   if (this.collectionItemTotalCount == 0)
                   {
                       NoContent.SetActive(true);
                   }
                   else
                   {
                       if (NoContent.activeSelf)
                       {
                           NoContent.SetActive(false);
                       }

                       if (action != null)
                       {
                           action();
                       }
                   }
               }
               else
               {
                   // Both a non-success ReturnCode and a parse failure go through LoadMoreFailed,
                   // which acts only during a load-more.
                   this.LoadMoreFailed();
               }
           }, true, string.Empty, (n) =>
           {
               UnityEngine.Debug.Log("Fail parser");
               this.LoadMoreFailed();
           }, API_VER.VER_11));
    }

    #region list logic

    LoopListViewItem OnGetViewItemByIndex(LoopListView listView, int index)
    {
        if (index < 0)
        {
            return null;
        }

        LoopListViewItem item = null;

        // 加载更多.!
        if (index == this.collectionItemTotalCount)
        {
            // The row whose index equals the item count is the load-more tip. With 10 items, rows
            // 0 to 9 are items and row 10 is the tip.
            item = listView.NewListViewItem("LoadMoreItem");
            this.UpdateLoadingTip(item);

            return item;
        }

        // Any other index outside the loaded items returns null and no row is created.
        JSONNode collectionItem = (index < 0 || index >= collectionItemTotalCount) ? null : this.collectionItemList[index];

        if (collectionItem == null)
        {
            return null;
        }

        item = listView.NewListViewItem("CollectionItem");
        UICollectionItem clt_item = item.GetComponent<UICollectionItem>();

        if (!item.IsInitHandlerCalled)
        {
            item.IsInitHandlerCalled = true;
        }

        // Force Padding value change to 0 for an item size change testing
        if (index == this.collectionItemTotalCount - 1)
        {
            // Only the last real item gets zero padding.
            item.Padding = 0;
        }

        int id = collectionItem["Id"].AsInt;
        int contentId = collectionItem["ContentId"].AsInt;
        string avatar = collectionItem["Avatar"].Value;
        string addUser = collectionItem["AddUser"].Value;
        string levels = collectionItem["Levels"].Value;
        string courseTitle = collectionItem["CourseTitle"].Value;
        string organName = collectionItem["OrganName"].Value;
        string addDate = collectionItem["AddDateTime"].Value;

        // An empty value or the literal text "null" gives an empty date. Anything else is parsed
        // and shown as yyyy-MM-dd, and DateTime.Parse throws on text it cannot read.
        addDate = (string.IsNullOrEmpty(addDate) || addDate == "null") ?
            string.Empty : DateTime.Parse(addDate).ToString("yyyy-MM-dd");

        string thumb = collectionItem["Thumb"].Value;
        string contentTitle = collectionItem["Title"].Value;
        string intro = collectionItem["Intro"].Value;
        int type = collectionItem["Type"].AsInt;

        clt_item.SetInit(this, id, contentId, avatar, addUser, levels, courseTitle, organName, addDate, thumb, contentTitle, intro, type);

        item.name = "UICollectionItem" + index.ToString();

        return item;
    }

    void UpdateLoadingTip(LoopListViewItem item)
    {
        if (item == null)
        {
            return;
        }

        UILoadMoreItem itemScript = item.GetComponent<UILoadMoreItem>();
        if (itemScript != null)
        {
            // None collapses the tip row to height 0 so it takes no space. WaitRelease and
            // WaitLoad show it at loadMoreTipItemHeight, which is 200.
            if (this.loadMoreTipStatus == LoadMoreTipStatus.None)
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
                item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, this.loadMoreTipItemHeight);
            }
            else if (loadMoreTipStatus == LoadMoreTipStatus.WaitLoad)
            {
                itemScript.mRoot.SetActive(true);
                itemScript.mArrow.SetActive(false);
                itemScript.mLoading.SetActive(true);
                itemScript.mText.text = "加载中 ...";
                item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, this.loadMoreTipItemHeight);
            }
        }
    }

    void OnViewBeginDrag()
    {
        
    }

    void OnViewDraging()
    {
        if (mainLoopListView.ShownItemCount == 0)
        {
            return;
        }

        // During WaitLoad a drag changes nothing.
        if (this.loadMoreTipStatus != LoadMoreTipStatus.None && this.loadMoreTipStatus != LoadMoreTipStatus.WaitRelease)
        {
            return;
        }

        // Both the tip row and the last item must be visible before the tip can change.
        LoopListViewItem loadMoreItem = mainLoopListView.GetShownItemByItemIndex(this.collectionItemTotalCount);
        if (loadMoreItem == null)
        {
            return;
        }

        LoopListViewItem curItem = mainLoopListView.GetShownItemByItemIndex(this.collectionItemTotalCount - 1);
        if (curItem == null)
        {
            return;
        }

        // Once the last known page is loaded, pulling no longer arms the tip. A pageCount of 0
        // means no reply yet and does not block.
        if (this.pageCount > 0 && this.pageIndex >= this.pageCount)
        {
            return;
        }

        // The test uses the y of the last item's bottom-left corner in the viewport. When y plus
        // the viewport size reaches 200, the status moves None to WaitRelease; below that it moves
        // WaitRelease to None. Each change redraws the tip.
        float distance = mainLoopListView.GetItemCornerPosInViewPort(curItem, ItemCornerEnum.LeftBottom).y;
        if (distance + mainLoopListView.ViewPortSize >= this.loadMoreTipItemHeight)
        {
            if (this.loadMoreTipStatus != LoadMoreTipStatus.None)
            {
                return;
            }
            this.loadMoreTipStatus = LoadMoreTipStatus.WaitRelease;
            this.UpdateLoadingTip(loadMoreItem);
        }
        else
        {
            if (this.loadMoreTipStatus != LoadMoreTipStatus.WaitRelease)
            {
                return;
            }
            this.loadMoreTipStatus = LoadMoreTipStatus.None;
            this.UpdateLoadingTip(loadMoreItem);
        }
    }

    void OnViewEndDrag()
    {
        if (mainLoopListView.ShownItemCount == 0)
        {
            return;
        }

        if (loadMoreTipStatus != LoadMoreTipStatus.None && loadMoreTipStatus != LoadMoreTipStatus.WaitRelease)
        {
            return;
        }

        LoopListViewItem loadMoreItem = mainLoopListView.GetShownItemByItemIndex(this.collectionItemTotalCount);
        if (loadMoreItem == null)
        {
            return;
        }

        // The list view re-measures the tip row on every release, even when no load follows.
        mainLoopListView.OnItemSizeChanged(loadMoreItem.ItemIndex);

        if (this.loadMoreTipStatus != LoadMoreTipStatus.WaitRelease)
        {
            return;
        }
        // WaitLoad is set before the delayed request, so drags during loading are ignored by both
        // handlers.
        this.loadMoreTipStatus = LoadMoreTipStatus.WaitLoad;
        this.UpdateLoadingTip(loadMoreItem);

        // 执行加载处理函数
        StartCoroutine(PriveRia.GameUtility.DelayToInvokeDo(() =>
        {
            // Runs after 0.3 seconds. The page is advanced before the request, and LoadMoreFailed
            // undoes that if the request fails.
            this.pageIndex = this.pageIndex + 1;

            this.LoadViewList(() =>
                {
                    if (mainLoopListView.ShownItemCount == 0)
                    {
                        return;
                    }

                    // Only if the status is still WaitLoad: it returns to None, the row count
                    // becomes items plus the tip, and shown rows are redrawn with the new data.
                    if (this.loadMoreTipStatus == LoadMoreTipStatus.WaitLoad)
                    {
                        this.loadMoreTipStatus = LoadMoreTipStatus.None;
                        mainLoopListView.SetListItemCount(this.collectionItemTotalCount + 1, false);
                        mainLoopListView.RefreshAllShownItem();
                    }

                });
        }, 0.3f));
    }

    /// <summary>
    /// 加载更多失败：退回页码，收起加载提示，可再次上拉加载
    /// </summary>
    void LoadMoreFailed()
    {
        // Outside a load-more, for example during the first load, a failure changes nothing.
        if (this.loadMoreTipStatus == LoadMoreTipStatus.WaitLoad)
        {
            this.pageIndex = this.pageIndex - 1;
            this.loadMoreTipStatus = LoadMoreTipStatus.None;
            mainLoopListView.RefreshAllShownItem();
        }
    }

    #endregion

    /// <summary>
    /// 根据Id 删除 item .!
    /// </summary>
    public bool DeleteViewItem(int id)
    {
        // Every entry with that Id is removed, and the method returns false when none matched.
        // Example: with 5 items and one removed, the row count is set to 5 (4 items plus the tip).
        int prevTotalCount = this.collectionItemTotalCount;

        // 移除指定条目
        this.collectionItemList.RemoveAll(x => x["Id"].AsInt == id);

        if (prevTotalCount == this.collectionItemTotalCount)
        {
            return false;
        }

        mainLoopListView.SetListItemCount(this.collectionItemTotalCount + 1, false);
        mainLoopListView.RefreshAllShownItem();

        return true;
    }
}
