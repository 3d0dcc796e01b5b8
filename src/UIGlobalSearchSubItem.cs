/*
 * Displays one search result row and keeps its id, type and lock state for the click handler in
 * UIGlobalSearch. setItemTypeId fills the texts according to type: type 0 shows a single line of
 * title and levels, while other types show a meta line and a shortened intro. Matches of the
 * keyword in the title and user name are wrapped in a color tag. The thumbnail downloads
 * separately through SetItemImage.
 */
using UnityEngine;
using UnityEngine.UI;
using PriveRia;

public class UIGlobalSearchSubItem : MonoBehaviour
{
    public RawImage ItemImage;  // 图片
    public Text ItemTitleText;    //标题
    public Text ItemDescText;     // 描述

    // text部分
    public Text ItemText;
    public Text ItemText1;

    private int ItemId;
    private int ItemTypeId;     // 0 课程 1 话题 2 新闻
    [HideInInspector]
    public bool isLock; //  是否 已经上锁
    [HideInInspector]
    public string sTitle;
    [HideInInspector]
    public string sIntro;
    [HideInInspector]
    public string sThumb;
    private GameObject LookImage;   // 光临的GameObject

    void Awake()
    {
        LookImage = GameUtility.FindDeepChild(this.gameObject, "LookImg").gameObject;

        ItemId = 0;
        ItemTypeId = 0;
        ItemText.gameObject.SetActive(false);
        ItemDescText.gameObject.SetActive(false);
        ItemText1.gameObject.SetActive(false);
    }

    public void setItemTypeId(string keyword, int type, int id, string title, string Intro, string userName, string courseTitle, string courseLevels, string date, int courseIsLook)
    {
        ItemId = id;
        ItemTypeId = type;

        // Only a courseIsLook of -1 counts as locked. A locked row shows LookImage, and a click on
        // a locked course gives only a toast.
        isLock = courseIsLook == -1;
        sTitle = title;
        sIntro = Intro;

        // sTitle and sIntro keep the plain text. The highlighted title is reused in the course
        // line below, so that line carries the color tags too.
        title = HighLightKeyword(title, keyword);
        this.SetItemTitleText(title);      

        userName = HighLightKeyword(userName, keyword);
        string tmpStr = string.Empty;
        if (ItemTypeId==0)
        {
            ItemText1.gameObject.SetActive(true);

            tmpStr = string.Format("{0}#{1}", title, courseLevels);
            SetItemText1(tmpStr);
        }
        else
        {
            ItemText.gameObject.SetActive(true);
            ItemDescText.gameObject.SetActive(true);
            if (ItemTypeId==1)      //  话题
            {
                // Topic rows combine user, course title, levels and date, while other non-course
                // types use only user and date.
                tmpStr = string.Format("{0} {1}#{2} {3}", userName, courseTitle, courseLevels, date);
            }
            else
            {
                tmpStr = string.Format("{0} {1}", userName, date);
            }
            SetItemText(tmpStr);

            // The description is cut to its first 28 characters, so a 40-character intro shows
            // characters 0 to 27.
            string tmpIntro = Intro.Length > 28 ? Intro.Substring(0, 28) : Intro;
            SetItemDescText(tmpIntro);
        }

        if (isLock)
        {
            LookImage.SetActive(true);
        }
    }

    public void SetItemImage(string thumb)
    {
        if (!string.IsNullOrEmpty(thumb))
        {
            sThumb = thumb;
            // The download result goes to RectItemImageTexture, which applies it only when both
            // the texture and ItemImage are non-null.
            StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(thumb, RectItemImageTexture, null, true, "tmp_images", "index_search_", 72));
        }
    }

    private void RectItemImageTexture(Texture2D tex)
    {
        if (tex != null)
        {
            if (ItemImage != null)
            {
                ItemImage.texture = tex;
            }
        }
    }

    /// <summary>
    /// 设置标题
    /// </summary>
    /// <param name="str"></param>
    private void SetItemTitleText(string str)
    {
        if (string.IsNullOrEmpty(str) || str == "null") { str = string.Empty; }
        ItemTitleText.text = str;
    }

    /// <summary>
    /// 设置描述
    /// </summary>
    /// <param name="str"></param>
    private void SetItemDescText(string str)
    {
        if (string.IsNullOrEmpty(str) || str == "null") { str = string.Empty; }
        // Unlike the other setters, this one removes every occurrence of null inside the text, not
        // only a string that is entirely null.
        if(str.IndexOf("null")>-1)
        {
            str = str.Replace("null", string.Empty);
        }
        ItemDescText.text = str;
    }

    /// <summary>
    /// 设置文本
    /// </summary>
    /// <param name="str"></param>
    private void SetItemText(string str)
    {
        if (string.IsNullOrEmpty(str) || str == "null") { str = string.Empty; }
        ItemText.text = str;
    }

    /// <summary>
    /// 设置文本1
    /// </summary>
    /// <param name="str"></param>
    private void SetItemText1(string str)
    {
        if (string.IsNullOrEmpty(str) || str == "null") { str = string.Empty; }
        ItemText1.text = str;
    }
    
    /// <summary>
    /// 获取ID
    /// </summary>
    /// <returns></returns>
    public int GetId()
    {
        return ItemId;
    }

    /// <summary>
    /// 获取类型
    /// </summary>
    /// <returns></returns>
    public int GetTypeId()
    {
        return ItemTypeId;
    }

    /// <summary>
    /// 高亮搜索到的词汇
    /// </summary>
    /// <param name="str">字符串</param>
    /// <param name="keyword">查询的关键字</param>
    /// <returns>高亮后的字符串</returns>
    private string HighLightKeyword(string str,string keyword)
    {
        if (string.IsNullOrEmpty(str) || string.IsNullOrEmpty(keyword))
        {
            return str ?? string.Empty;
        }

        int index = 0;
        int startIndex = 0;
        // kwLen is where the closing tag goes once the opening tag is inserted, and kwLen2 moves
        // the search past the closing tag. For str abcab and keyword ab, the match at 0 becomes a
        // 25-character span, the search restarts at 25, and the second ab is found at 26.
        int kwLen = ("<color=#24b7c9>").Length + keyword.Length;
        int kwLen2 = kwLen + ("</color>").Length;

        // Matching ignores case, and only tags are inserted, so the original casing stays visible.
        while ((index = str.IndexOf(keyword, startIndex, System.StringComparison.OrdinalIgnoreCase)) > -1)
        {            
            str = str.Insert(index, "<color=#24b7c9>").Insert(index + kwLen, "</color>");
            startIndex = index + kwLen2;
        }

        return str;
    }
}
