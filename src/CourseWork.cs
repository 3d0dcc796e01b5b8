/*
 * A banner card. SetText keeps type, title, description and link in public fields while filling
 * three Text labels. SetID stores an identifier. SetImg adds an image-processing query to the
 * thumbnail URL before downloading it into pic.
 */
using UnityEngine.UI;
using UnityEngine;
using PriveRia;

public class CourseWork : MonoBehaviour
{
    public Text title_Course;
    public Text contents_Course;
    public RawImage pic;
    public Text news_Time_Cousrse;

    /// <summary>
    /// HideInInspector keeps these fields public for other scripts but hides them from the
    /// Inspector.
    /// </summary>
    [HideInInspector]
    /// <summary>
    /// 轮播类型：0=>课程  1=>游戏   2=>动态   3=>网页 4=游戏
    /// </summary>
    public int BannerType;

    [HideInInspector]
    /// <summary>
    /// 轮播图片
    /// </summary>
    public string BannerThumb;

    [HideInInspector]
    /// <summary>
    /// 连接数：网址=》跳转网页
    ///         动态=》跳转MessageId
    ///         课程=》跳转课程详情页
    /// </summary>
    public string BannerUrl;

    [HideInInspector]
    /// <summary>
    /// 标识ID
    /// </summary>
    public int BannerId;


    [HideInInspector]
    /// <summary>
    /// 存储当前课程的信息
    /// </summary>
    public string BannerTitle;

    [HideInInspector]
    /// <summary>
    /// 存储当前课程的信息
    /// </summary>
    public string BannerDesc;
    private void Awake()
    {
        this.BannerId = 0;
    }


    public void SetImg(string thumb)
    {
        thumb = resizeImage(thumb);

        StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(thumb, RectTexture, null, true, "tmp_images", "index_banner_",72));
    }

    public void RectTexture(Texture2D tex)
    {
        // Does nothing if the download gives null or pic is unassigned.
        if (tex != null && this.pic != null)
        {
            this.pic.texture = tex;
        }

    }

    //更改图片质量
    private string resizeImage(string thumb)
    {
        if (!string.IsNullOrEmpty(thumb))
        {
            // Adds an OSS image-process query asking for a 1080×600 fill resize, auto-orient and
            // quality 90. For example, "a.jpg" becomes "a.jpg?x-oss-process=image/resize,...". A
            // null or empty thumb returns an empty string instead.
            return thumb += "?x-oss-process=image/resize,m_fill,w_1080,h_600,limit_0/auto-orient,1/quality,q_90";
        }
        return string.Empty;
    }

	/// <summary>
	/// news_Time is only shown, not stored, and BannerThumb is not set here.
	/// </summary>
	public void SetText(string title, string contents, string news_Time, int bannerType, string url)
    {
        this.BannerType = bannerType;
        this.BannerTitle = title;
        this.BannerDesc = contents;
        this.BannerUrl = url;
		title_Course.text = title;
		contents_Course.text = contents;
		news_Time_Cousrse.text = news_Time;

    }

    public void SetID(int id)
    {
        this.BannerId = id;
    }

    public int GetID()
    {
        return this.BannerId;
    }
}
