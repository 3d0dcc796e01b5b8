/*
 * One entry in the user's artwork list. UIMyArtWorkList passes in the work's values through
 * SetInit, which fills the texts, prize tag, delete button and thumbnail. Clicking opens the work
 * in UIPreView unless editing or no work is set. The delete button asks for confirmation, sends a
 * delete request and, on success, asks the parent list to drop the entry, showing a toast either
 * way.
 */
using UnityEngine;
using UnityEngine.UI;
using PriveRia;
using SimpleJSON;
using Assets.Scripts.UIModule;

/// <summary>
/// 我的作品列表单体item（UIMyArtWorkList 的 LoopListView 项）
/// </summary>
public class UIMyArtWorkItem : MonoBehaviour
{
    /// <summary>
    /// 0 means no work has been assigned yet, and clicks are ignored while it is 0.
    /// </summary>
    private int Id;
    private UIMyArtWorkList ParentList;
    private string thumbUrl;

    private RawImage workImage;
    private Text workName;
    private Text userName;
    private Text courseTitel;
    private Text organName;
    private Text time;
    private Text describ;
    private Text prize;

    // 编辑状态下显示的删除按钮
    public Button WorkDeleteBtn;

    // 编辑状态：点击item不打开作品
    public bool IsEditing { get; set; }

    void Awake()
    {
        Id = 0;
        workImage = GameUtility.FindDeepChild<RawImage>(gameObject, "MyArtWork_Image");
        workName = GameUtility.FindDeepChild<Text>(gameObject, "MyArtWork_Name");
        userName = GameUtility.FindDeepChild<Text>(gameObject, "MyArtWork_UserName");
        courseTitel = GameUtility.FindDeepChild<Text>(gameObject, "MyArtWork_CourseTitel");
        organName = GameUtility.FindDeepChild<Text>(gameObject, "MyArtWork_OrganName");
        time = GameUtility.FindDeepChild<Text>(gameObject, "MyArtWork_Time");
        describ = GameUtility.FindDeepChild<Text>(gameObject, "MyArtWork_Describ");
        prize = GameUtility.FindDeepChild<Text>(gameObject, "MyArtWork_Prize");

        // WorkDeleteBtn must already reference a button when Awake runs.
        WorkDeleteBtn.onClick.AddListener(DeleteItem);
        UIEventListener.Get(gameObject).onClick = OnItemClick;
    }

    public void SetInit(UIMyArtWorkList owner, bool isEdit, int id, string thumb, string name, string addUser, string courseLevels, string courseTitle, string organName, string addTime, string describ, int isPrize)
    {
        this.ParentList = owner;
        this.Id = id;
        this.IsEditing = isEdit;
        // The delete button is visible only in edit mode.
        this.WorkDeleteBtn.gameObject.SetActive(isEdit);

        this.workName.text = Clean(name);
        this.userName.text = Clean(addUser);
        this.organName.text = Clean(organName);
        this.time.text = Clean(addTime);
        this.SetCourseTitel(Clean(courseLevels), Clean(courseTitle));
        this.SetDescrib(Clean(describ));
        this.SetPrize(isPrize);
        this.SetImage(thumb);
    }

    // 接口里空值会是 "null"
    private string Clean(string s)
    {
        // For example, null, "" and "null" all become "", and anything else is kept as it is.
        return string.IsNullOrEmpty(s) || s == "null" ? string.Empty : s;
    }

    private void SetCourseTitel(string levels, string title)
    {
        // For example, levels "3" and title "Paint" give "3级 Paint". If either is empty, only the
        // title is shown, which may be empty.
        if (!string.IsNullOrEmpty(levels) && !string.IsNullOrEmpty(title))
        {
            this.courseTitel.text = string.Format("{0}级 {1}", levels, title);
        }
        else
        {
            this.courseTitel.text = title;
        }
    }

    private void SetDescrib(string str)
    {
        // Text longer than 37 characters shows its first 35 plus "...". For example, 40 characters
        // become 35 + "...". Text of 37 or fewer is shown whole.
        this.describ.text = str.Length > 37 ? str.Substring(0, 35) + "..." : str;
    }

    // 0=>不属于获奖作品  1=>已获奖  2=>待获奖
    private void SetPrize(int isPrize)
    {
        if (isPrize == 1)
        {
            prize.text = "已获奖";
            prize.gameObject.SetActive(true);
        }
        else if (isPrize == 2)
        {
            prize.text = "待获奖";
            prize.gameObject.SetActive(true);
        }
        else
        {
            // 0 and any other unknown value hide the tag.
            prize.gameObject.SetActive(false);
        }
    }

    private void SetImage(string thumb)
    {
        // item会被列表复用：先清掉上一个作品的图
        this.thumbUrl = Clean(thumb);
        this.workImage.texture = null;
        if (!string.IsNullOrEmpty(thumbUrl))
        {
            // The URL is captured per request. The callback drops a texture whose URL no longer
            // matches this cell's current thumbUrl, so a late download can't overwrite a reused
            // cell.
            string url = thumbUrl;
            StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(url, (Texture2D tex) =>
            {
                if (tex != null && url == thumbUrl)
                {
                    workImage.texture = tex;
                }
            }, null, true, "tmp_images", "my_artwork_", 72));
        }
    }

    // 点击打开作品
    private void OnItemClick(GameObject go)
    {
        // Edit mode or an unset Id disables opening.
        if (IsEditing || Id == 0)
        {
            return;
        }
        UIPreView window = (UIPreView)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIPreView);
        // The preview returns to the artwork list without showing the main menu.
        window.DoView(Id, WindowID.WindowID_UIMyArtWorkList, false);
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMyArtWorkList);
    }

    private void DeleteItem()
    {
        // Id and ParentList are copied now, because the cell may be reused with another work
        // before the user confirms.
        int workId = this.Id;
        UIMyArtWorkList list = this.ParentList;
        UIManager.GetInstance().ShowMessageBox("您确定删除吗?", "取消", (GameObject go) =>
        {
            UIManager.GetInstance().CloseMessageBox();
        }, "确定", (GameObject go) =>
        {
            MyArtWorkDelete message = new MyArtWorkDelete();
            message.Id = workId;
            // The request runs as a coroutine on the list, not on this cell, so it keeps going if
            // the cell is recycled or disabled.
            list.StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_MyArtWorkDelete, message, (JSONNode n) =>
            {
                // Success needs both a success return code and the list actually removing the
                // entry; anything else shows the failure toast.
                if (n["ReturnCode"].AsInt == (int)EM_ReturnCode.HTTPApiCode_Success && list.DeleteViewItem(workId))
                {
                    Toast.GetInstance("删除成功").DisplayUnityToast("Canvas", 3, string.Empty, -400);
                    return;
                }
                Toast.GetInstance("删除失败").DisplayUnityToast("Canvas", 3, string.Empty, -400);
            }, true, string.Empty, (JSONNode n) =>
            {
                // The error callback shows the same failure toast.
                Toast.GetInstance("删除失败").DisplayUnityToast("Canvas", 3, string.Empty, -400);
            }));
            // The box closes right after the request is sent, without waiting for the reply.
            UIManager.GetInstance().CloseMessageBox();
        });
    }
}
