/*
 * Shows one comment in the comment list and opens what was commented on when clicked. Awake finds
 * widgets whose names start with the runtime class name, so the OtherComment subclass reuses this
 * code with its own prefab. SetInit stores the content type and id, cleans each text and starts
 * the avatar download. A click shows either the work preview or the news page, each set to return
 * to the comment window, and then hides the comment window.
 */
using UnityEngine;
using UnityEngine.UI;
using PriveRia;

/// <summary>
/// 我的评论单体item（UIComment 的 "MyComment" 预制体）
/// </summary>
public class MyComment : MonoBehaviour
{
    private int contentType;
    private int contentID;

    private RawImage icon;
    private Text userName;
    private Text contentTitle;
    private Text content;
    private Text date;

    // 子物体名以类名开头（MyComment_Icon、OtherComment_Icon……）
    void Awake()
    {
        string prefix = GetType().Name;
        icon = GameUtility.FindDeepChild<RawImage>(gameObject, prefix + "_Icon");
        userName = GameUtility.FindDeepChild<Text>(gameObject, prefix + "_UserName");
        contentTitle = GameUtility.FindDeepChild<Text>(gameObject, prefix + "_ContentTitle");
        content = GameUtility.FindDeepChild<Text>(gameObject, prefix + "_Content");
        date = GameUtility.FindDeepChild<Text>(gameObject, prefix + "_Date");
        UIEventListener.Get(gameObject).onClick = OnItemClick;
    }

    /// <summary>
    /// contentType：0=>作品  其他=>新闻；contentID：被评论内容的ID
    /// </summary>
    public void SetInit(int id, string icon, string userName, string courseName, string content, string date, int contentType, int contentID)
    {
        this.contentType = contentType;
        this.contentID = contentID;
        gameObject.name = GetType().Name + "_" + id;

        this.userName.text = Clean(userName);
        this.contentTitle.text = Clean(courseName);
        this.content.text = Clean(content);
        this.date.text = Clean(date);
        SetIcon(Clean(icon));
    }

    // 接口里空值会是 "null"
    protected static string Clean(string s)
    {
        return string.IsNullOrEmpty(s) || s == "null" ? string.Empty : s;
    }

    private void SetIcon(string url)
    {
        if (!string.IsNullOrEmpty(url))
        {
            // Adds a query string to the avatar address that requests a resized 100 by 100 image.
            url += "?x-oss-process=image/resize,m_fill,w_100,h_100,limit_0/auto-orient,1/quality,q_90";
            StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(url, (Texture2D tex) =>
            {
                if (tex != null)
                {
                    icon.texture = tex;
                }
            }, null, true, "tmp_images", "my_avatar_", 72));
        }
    }

    // 点击打开被评论的作品或新闻
    private void OnItemClick(GameObject go)
    {
        if (contentType == 0)
        {
            UIPreView window = (UIPreView)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIPreView);
            // contentType 0 opens the work preview for contentID and names the comment window as
            // the one to return to.
            window.DoView(contentID, WindowID.WindowID_UIComment, false);
        }
        else
        {
            UINews window = (UINews)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UINews);
            string infantId = ConfigManager.GetInstance().obj.InfantId;
            // The kid name is URL-escaped because it is placed inside the news address.
            string kidName = WWW.EscapeURL(ConfigManager.GetInstance().obj.KidName);
            // NewUrl is a format string filled with the content id, the infant id and the escaped
            // kid name, in that order.
            window.DoView(string.Format(HTTPClient.GetInstance().NewUrl, contentID, infantId, kidName), "创客新闻", false);
            window.SetReturnWindowId(WindowID.WindowID_UIComment);
        }
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIComment);
    }
}
