/// <summary>
/// 别人的评论单体item（UIComment 的 "OtherComment" 预制体）：同我的评论，另显示被回复的人
/// </summary>
public class OtherComment : MyComment
{
    /// <summary>
    /// toSomeOne：被回复的人；contentType：0=>作品  其他=>新闻；contentID：被评论内容的ID
    /// </summary>
    public void SetInit(int id, string icon, string userName, string courseName, string content, string date, string toSomeOne, int contentType, int contentID)
    {
        // The recipient is cleaned first, so "null" counts as no recipient.
        toSomeOne = Clean(toSomeOne);
        // With no recipient the raw content is passed on and cleaned by the base SetInit;
        // otherwise recipient A and content hi give "回复 A：hi".
        string text = string.IsNullOrEmpty(toSomeOne) ? content : string.Format("回复 {0}：{1}", toSomeOne, Clean(content));
        SetInit(id, icon, userName, courseName, text, date, contentType, contentID);
    }
}
