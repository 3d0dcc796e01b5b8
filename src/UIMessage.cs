/*
 * Lists the child's system notifications fetched from the server and shows one in a detail panel
 * on click. Each OnUIShow hides the panel and tip and requests the list. RecvList clears the grid
 * and builds one item per row, and each item's click fetches that notification. The back button
 * and OnUIHide share one path: the first press closes an open detail panel, the next destroys this
 * window and opens the side bar. Opening an unread item hides its mark and lowers the saved unread
 * count by one, never below zero.
 */
using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using PriveRia;

// 系统消息（WindowID_UIMessage）：宝宝的消息列表，点一条看内容；从侧边栏或推送打开，返回侧边栏
public class UIMessage : UIBaseWindow
{
    private Transform grid;
    private GameObject emptyTip;
    private GameObject detailPanel;
    private Text detailTitle;
    private Text detailDate;
    private Text detailContent;

    void Awake()
    {
        GameUtility.FindDeepChild<Text>(gameObject, "UIMessage_Title").text = "系统消息";
        grid = GameUtility.FindDeepChild(gameObject, "UIMessage_Grid");
        emptyTip = GameUtility.FindDeepChild(gameObject, "UIMessage_Empty").gameObject;
        GameUtility.FindDeepChild<Text>(emptyTip, "UIMessage_Empty_Text").text = "暂无消息";
        detailPanel = GameUtility.FindDeepChild(gameObject, "UIMessage_Detail").gameObject;
        detailTitle = GameUtility.FindDeepChild<Text>(detailPanel, "UIMessage_Detail_Title");
        detailDate = GameUtility.FindDeepChild<Text>(detailPanel, "UIMessage_Detail_Date");
        detailContent = GameUtility.FindDeepChild<Text>(detailPanel, "UIMessage_Detail_Content");
        BtnOnClick("UIMessage_BackBtn", go => OnUIHide());
    }

    public override void OnUIShow()
    {
        detailPanel.SetActive(false);
        emptyTip.SetActive(false);
        LoadList();
    }

    // 看内容时先回到列表，否则回侧边栏
    public override void OnUIHide()
    {
        if (detailPanel.activeSelf)
        {
            detailPanel.SetActive(false);
            return;
        }
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMessage);
        UISideLine sideLine = (UISideLine)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UISideLine);
        // 刷新未读消息数
        sideLine.SetKidInfo();
    }

    #region 列表
    private void LoadList()
    {
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_GetNotifyList, new GetNotifyList(), RecvList, true));
    }

    private void RecvList(JSONNode N)
    {
        // Cleared before the success check, so a failed reply leaves an empty grid, not stale
        // items.
        for (int i = grid.childCount - 1; i >= 0; i--)
        {
            Destroy(grid.GetChild(i).gameObject);
        }
        // On failure the empty tip stays hidden, as OnUIShow left it.
        if (N["ReturnCode"].AsInt != (int)EM_ReturnCode.HTTPApiCode_Success)
        {
            Assets.Scripts.UIModule.Toast.GetInstance("获取消息失败").DisplayUnityToast("Canvas", 1.5f, string.Empty, -280f);
            return;
        }
        JSONNode rows = N["Data"];
        emptyTip.SetActive(rows.Count == 0);
        for (int i = 0; i < rows.Count; i++)
        {
            AddItem(rows[i]);
        }
    }

    // 一条消息：标题、日期、未读标记
    private void AddItem(JSONNode row)
    {
        GameObject item = Instantiate(Resources.Load<GameObject>(UIResourceDefine.UIPrefabPath + "UIMessageItem"));
        // Named from the row's Id, so Id 12 gives UIMessageItem_12.
        item.name = "UIMessageItem_" + row["Id"].Value;
        // SetParent keeps world scale by changing localScale under a scaled parent, so the scale
        // is reset to one after it.
        item.transform.SetParent(grid);
        item.transform.localScale = Vector3.one;
        GameUtility.FindDeepChild<Text>(item, "UIMessageItem_Title").text = row["Title"].Value;
        GameUtility.FindDeepChild<Text>(item, "UIMessageItem_Date").text = FormatDate(row["AddDateTime"].Value);
        Text unread = GameUtility.FindDeepChild<Text>(item, "UIMessageItem_Unread");
        unread.text = "未读";
        unread.gameObject.SetActive(!row["IsRead"].AsBool);
        // Copied to locals so each item's lambda captures its own id and mark.
        string notifyId = row["Id"].Value;
        UIEventListener.Get(item).onClick = go => ShowNotify(notifyId, unread.gameObject);
    }

    private static string FormatDate(string value)
    {
        DateTime? date = value.ToDateOrNull();
        return date.HasValue ? date.Value.ToString("yyyy-MM-dd HH:mm") : value;
    }
    #endregion

    #region 内容
    private void ShowNotify(string notifyId, GameObject unreadMark)
    {
        GetNotify req = new GetNotify();
        req.NotifyId = notifyId;
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_GetNotify, req, (JSONNode N) =>
        {
            // A failed fetch leaves the panel closed and the item marked unread.
            if (N["ReturnCode"].AsInt != (int)EM_ReturnCode.HTTPApiCode_Success)
            {
                Assets.Scripts.UIModule.Toast.GetInstance("获取消息失败").DisplayUnityToast("Canvas", 1.5f, string.Empty, -280f);
                return;
            }
            JSONNode data = N["Data"];
            detailTitle.text = data["Title"].Value;
            detailDate.text = FormatDate(data["AddDateTime"].Value);
            detailContent.text = data["Contents"].Value;
            detailPanel.SetActive(true);
            // 看过的消息不再算未读
            if (unreadMark != null && unreadMark.activeSelf)
            {
                unreadMark.SetActive(false);
                ConfigManager.ConfigObj obj = ConfigManager.GetInstance().obj;
                // Clamped so a saved count of 0 stays 0.
                obj.UnReadMsgCount = Math.Max(0, obj.UnReadMsgCount - 1);
                ConfigManager.GetInstance().Save();
            }
        }, true));
    }
    #endregion
}
