/*
 * Drives one course card in the AR course list. Awake finds the child widgets by name and hides
 * the update badge. The setters then fill the thumbnail, title, shortened introduction, library
 * mark, lock state and update text. SetID renames the GameObject after the id that GetID returns,
 * and Islock mirrors the last SetLockState call.
 */
using UnityEngine;
using UnityEngine.UI;
using PriveRia;

/// <summary>
/// AR课程列表的课程卡片（WXB.UIAR 的 "UIAR_Item" 预制体）
/// </summary>
public class Homework : MonoBehaviour
{
    private int HomeworkId;
    private string thumbUrl = string.Empty;

    private RawImage thumb;
    private Text title;
    private Text introduce;
    private GameObject libImage;
    private GameObject lockImage;
    private GameObject upImage;
    private Text upText;

    // 课程未解锁
    public bool Islock { get; private set; }

    void Awake()
    {
        HomeworkId = 0;
        thumb = GameUtility.FindDeepChild<RawImage>(gameObject, "Homework_Thumb");
        title = GameUtility.FindDeepChild<Text>(gameObject, "Homework_Title");
        introduce = GameUtility.FindDeepChild<Text>(gameObject, "Homework_Introduce");
        libImage = GameUtility.FindDeepChild(gameObject, "Homework_Lib").gameObject;
        lockImage = GameUtility.FindDeepChild(gameObject, "Homework_Lock").gameObject;
        upImage = GameUtility.FindDeepChild(gameObject, "Homework_UpImg").gameObject;
        upText = GameUtility.FindDeepChild<Text>(gameObject, "Homework_UpText");
        upImage.SetActive(false);
    }

    public void SetID(int id)
    {
        this.gameObject.name = "UIAR_Item_" + id;
        HomeworkId = id;
    }

    public int GetID()
    {
        return HomeworkId;
    }

    /// <summary>
    /// 加载课程缩略图；forceRefresh 时不用本地缓存
    /// </summary>
    public void SetImg(string url, bool forceRefresh)
    {
        if (string.IsNullOrEmpty(url) || url == "null")
        {
            return;
        }
        // The latest requested address is remembered, so a download that finishes after a newer
        // SetImg call does not overwrite the newer thumbnail.
        thumbUrl = url;
        // When forceRefresh is set, 0 is passed instead of 72 as the last download argument.
        StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(url, (Texture2D tex) =>
        {
            if (tex != null && thumbUrl == url)
            {
                thumb.texture = tex;
            }
        }, null, true, "course", "course_", forceRefresh ? 0 : 72));
    }

    public void SetHomeWork(string title, string introduce)
    {
        this.title.text = string.IsNullOrEmpty(title) || title == "null" ? string.Empty : title;
        if (string.IsNullOrEmpty(introduce) || introduce == "null")
        {
            introduce = string.Empty;
        }
        // An introduction longer than 37 characters is cut to 35 plus "...", e.g. a 40-character
        // text shows its first 35 characters and the ellipsis; 37 or fewer are shown whole.
        this.introduce.text = introduce.Length > 37 ? introduce.Substring(0, 35) + "..." : introduce;
    }

    // 创意库课程标记
    public void SetLib(bool isLib)
    {
        libImage.SetActive(isLib);
    }

    public void SetLockState(bool locked)
    {
        Islock = locked;
        lockImage.SetActive(locked);
    }

    // 创课中可更新的课程：更新标记和文字
    public void ShowUpImg(bool show)
    {
        upImage.SetActive(show);
    }

    public void SetUpText(string text)
    {
        upText.text = text;
    }
}
