using UnityEngine;
using UnityEngine.UI;
using PriveRia;

/// <summary>
/// 别人的评论单体item（UIComment 的 "OtherComment" 预制体）
/// </summary>
public class OtherComment : MonoBehaviour
{
    private int contentType;
    private int contentID;

    private RawImage icon;
    private Text userName;
    private Text contentTitle;
    private Text content;
    private Text date;

    void Awake()
    {
        icon = GameUtility.FindDeepChild<RawImage>(gameObject, "OtherComment_Icon");
        userName = GameUtility.FindDeepChild<Text>(gameObject, "OtherComment_UserName");
        contentTitle = GameUtility.FindDeepChild<Text>(gameObject, "OtherComment_ContentTitle");
        content = GameUtility.FindDeepChild<Text>(gameObject, "OtherComment_Content");
        date = GameUtility.FindDeepChild<Text>(gameObject, "OtherComment_Date");
        UIEventListener.Get(gameObject).onClick = OnItemClick;
    }

    /// <summary>
    /// toSomeOne：被回复的人；contentType：0=>作品  其他=>新闻；contentID：被评论内容的ID
    /// </summary>
    public void SetInit(int id, string icon, string userName, string courseName, string content, string date, string toSomeOne, int contentType, int contentID)
    {
        this.contentType = contentType;
        this.contentID = contentID;
        gameObject.name = "OtherComment_" + id;

        this.userName.text = Clean(userName);
        this.contentTitle.text = Clean(courseName);
        toSomeOne = Clean(toSomeOne);
        this.content.text = string.IsNullOrEmpty(toSomeOne) ? Clean(content) : string.Format("回复 {0}：{1}", toSomeOne, Clean(content));
        this.date.text = Clean(date);
        SetIcon(Clean(icon));
    }

    // 接口里空值会是 "null"
    private string Clean(string s)
    {
        return string.IsNullOrEmpty(s) || s == "null" ? string.Empty : s;
    }

    private void SetIcon(string url)
    {
        if (!string.IsNullOrEmpty(url))
        {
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
            window.DoView(contentID, WindowID.WindowID_UIComment, false);
        }
        else
        {
            UINews window = (UINews)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UINews);
            string infantId = ConfigManager.GetInstance().obj.InfantId;
            string kidName = WWW.EscapeURL(ConfigManager.GetInstance().obj.KidName);
            window.DoView(string.Format(HTTPClient.GetInstance().NewUrl, contentID, infantId, kidName), "创客新闻", false);
            window.SetReturnWindowId(WindowID.WindowID_UIComment);
        }
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIComment);
    }
}
