/*
 * Shows one news item on the home page. The id is kept for GetID, SetText fills the title, and
 * SetImg downloads the picture into the RawImage.
 */
using UnityEngine;
using UnityEngine.UI;
using PriveRia;

/// <summary>
/// 首页创客新闻单体item（UIHome 的 "AboutNews3_Btn" 预制体）
/// </summary>
public class NewsWork : MonoBehaviour
{
    public RawImage pic;
    public Text title_News;

    private int NewsId;
    // 当前图片地址，刷新时重新加载
    private string imageUrl = string.Empty;

    void Awake()
    {
        this.NewsId = 0;
    }

    public void SetID(int id)
    {
        this.NewsId = id;
    }

    public int GetID()
    {
        return this.NewsId;
    }

    /// <summary>
    /// 加载新闻图片；传空时重新加载当前图片
    /// </summary>
    public void SetImg(string url)
    {
        // An empty url keeps the last address, so SetImg(null) reloads the current picture, or
        // does nothing if no address was ever set.
        if (!string.IsNullOrEmpty(url))
        {
            imageUrl = url;
        }
        if (!string.IsNullOrEmpty(imageUrl))
        {
            StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(imageUrl, RectTexture, null, true, "tmp_images", "index_news_", 72));
        }
    }

    private void RectTexture(Texture2D tex)
    {
        if (tex != null && this.pic != null)
        {
            this.pic.texture = tex;
        }
    }

    public void SetText(string title)
    {
        this.title_News.text = title;
    }
}
