/*
 * Fills one artwork card from either a NewsFeatured model or an H5WorkListItem, writing the title,
 * description, counters, badge icons and a video marker, and loading the thumbnail and avatar
 * through download coroutines. The two SetInit overloads share one set of setters but call
 * different subsets and read ids, dates and counts from different fields. The view figure shown is
 * not the raw count: GetViewCount adds an amount that grows with the time since the work was
 * added. The share figure is derived from the same view count rather than from a share field.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using PriveRia;

public class UIIndexWorkItem : UIBaseWindow
{
    public RawImage WorkImage;
    public TextMeshProUGUI WorkTitleText;
    public RawImage WorkPublisherAvatatImage;
    public TextMeshProUGUI WorkPublisherDesc;
    public Text shareCount;
    public Text likeCount;
    public Text lookNumber;
    public GameObject FixedToppingGo;
    public GameObject FixedOptimalGo;
    private int WorkId;
    /// <summary>
    /// Title with every "null" substring removed; only the NewsFeatured overload sets it.
    /// </summary>
    public string WorkName;


	void Awake()
	{
		WorkId = 0;
	}
	
	public void SetInit(NewsFeatured model)
	{
	    // Appends the resize query to the thumbnail URL and writes the result back into the passed
	    // model.
	    model.Thunb = resizeImage(model.Thunb);
	    WorkName = model.Title.Replace("null",string.Empty);
	    var time = GameUtility.ToDateOrNull(model.EditDate);
	    // The id comes from SourceId here, while the other overload uses Id.
	    SetID(model.SourceId);
	    SetWorkViewCount(model.LookCount,time);
	    SetWorkLikeCount(model.LikeCount,model.LikeInfantCount);
	    // The share figure is computed from LookCount, and SetWorkShareCount does not use the time
	    // argument.
	    SetWorkShareCount(model.LookCount,time);
	    SetWorkTitleText(WorkName+" | 作者:"+model.EditUser.Replace("null",string.Empty));
	    string desc =  string.Format("{0}", model.Describ);
	    SetWorkPublisherDesc(desc);
	    SetWorkImage(model.Thunb);
	    SetNWorkPublisherAvatatImage(model.Avatar);
	}
	
	public void  SetInit( H5WorkListItem itemTemp)
	{
	    // Later edits to Thumb and CreativeTheme go to the object returned by DeepCopyByBin, not
	    // to itemTemp.
	    var item = GameUtility.DeepCopyByBin(itemTemp);
	    var time = item.AddDateTime;
	    SetID(item.Id);
	    string title = item.Name;
	    item.Thumb = item.Thumb == "null" ? string.Empty : item.Thumb;
        item.Thumb = resizeImage(item.Thumb);
	    item.CreativeTheme = item.CreativeTheme=="null"?string.Empty:item.CreativeTheme;
	    // Names over 15 characters are cut to 14 plus "...", so a 16-character name shows as 17
	    // characters; the shortened name is used only when themes exist, otherwise the full Name
	    // is the title.
	    var name = item.Name.Length > 15 ? item.Name.Substring(0, 14)+"..." : item.Name;
	    if(!string.IsNullOrEmpty(item.CreativeTheme))
	    {
	        // Themes are pipe-separated and each is wrapped in hashes, so "A|B" becomes "#A##B#",
	        // coloured by a rich-text tag placed before the name.
	        string[] themes = item.CreativeTheme.Split('|');
	        string tag = string.Empty;
	        foreach (var theme in  themes)
	        {
	            tag += string.Format("#{0}#", theme);
	        }
	        title = string.Format("<color=#24b7c9>{0}</color>{1}", tag, name);
	    }
	    
	    SetWorkTitleText(title);
        SetWorkPublisherDesc(item.Describ);
        SetWorkViewCount(item.ReadCount,time);
        SetWorkLikeCount(item.LikeCount,item.LikeInfantCount);
        SetWorkShareCount(item.ReadCount,time);
        SetWorkImage(item.Thumb);
        SetWorkPlayVideo(item.VideoURL, item.Thumb);
        SetFixedIcon(item.IsFeatured, item.IsCreativeLibrary);
	}
	
	private void RectWorkImageTexture(Texture2D tex)
	{
	    if (tex != null && WorkImage != null)
	    {
	        this.WorkImage.texture = tex;
	    }
	}
	public void SetWorkImage(string thumb)
	{
	    if (!string.IsNullOrEmpty(thumb))
	    {
	        StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(thumb, RectWorkImageTexture, null, true, "tmp_images", "index_artwork_", 72));
	    }
	}
	
	public void SetWorkTitleText(string titel)
	{
	    if(string.IsNullOrEmpty(titel) || titel == "null"){titel = string.Empty;}
        WorkTitleText.text = titel;
	}
	
	public void  SetWorkShareCount(int count, DateTime? addDateTime)
	{
	    // Shows 40% of the count rounded down: 7 gives 2, and 3 gives 1.
	    int shareCountTemp = GameUtility.ToInt(Math.Floor(count*0.4));
	    shareCount.text = shareCountTemp + string.Empty;
	}
	
	public void  SetWorkViewCount(int count, DateTime? addDateTime)
	{
	    int lookCount = GetViewCount(count,addDateTime);
	    lookNumber.text = lookCount + string.Empty;
	}
	
	public void  SetWorkLikeCount(int count, int likeInfantCount)
	{
	    if (count < 0){count = 0;}
        // likeInfantCount is clamped but not otherwise used in this method.
        if (likeInfantCount < 1){likeInfantCount = 0;}
	    likeCount.text = count + string.Empty;
	}
	
	private void RectWorkPublisherAvatatImageTexture(Texture2D tex)
	{
	    if (tex != null && WorkPublisherAvatatImage != null)
	    {
	        this.WorkPublisherAvatatImage.texture = tex;
	    }
	}
	public void SetNWorkPublisherAvatatImage( string thumb)
	{
	    if (!string.IsNullOrEmpty(thumb))
	    {
	        StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(thumb, RectWorkPublisherAvatatImageTexture, null, true, "tmp_images", "my_avatar_", 72));
	    }
	}
	
	public void SetWorkPublisherDesc(string str)
	{
	    // Descriptions over 50 characters are cut to 46 plus "...", so a 60-character text shows
	    // as 49 characters.
	    if (str.Length > 50)
	    {
	        WorkPublisherDesc.text = str.Substring(0, 46) + "...";
	    }
	    else
	    {
	        WorkPublisherDesc.text = str;
	    }
	}
	
	/// <summary>
	/// Each badge shows only for the exact value 1; any other value hides it.
	/// </summary>
	public void SetFixedIcon(int topping, int isCreativeLibrary){
	    if (topping == 1)
	    {
	        FixedToppingGo.SetActive(true);
	    }
	    else
	    {
	        FixedToppingGo.SetActive(false);
	    }
	    
	    if (isCreativeLibrary == 1)
	    {
	        FixedOptimalGo.SetActive(true);
	    }
	    else
	    {
	        FixedOptimalGo.SetActive(false);
	    }
	}
	private void SetWorkPlayVideo(string videoUrl, string thumbUrl)
	{
	    // The marker is looked up by child name on every call; its Button is destroyed so it only
	    // signals that a video exists.
	    var playBtn = GameUtility.FindDeepChild(gameObject, "WorkStartPaly").gameObject;
	    if (!string.IsNullOrEmpty(videoUrl) && videoUrl != "null")
	    {
	        Destroy(playBtn.GetComponent<Button>());
	        playBtn.SetActive(true);
	    }
	    else
	    {
	        playBtn.SetActive(false);
	    }
	}
	
	/// <summary>
	/// Non-empty URLs get a fixed image-processing query appended; empty or null input returns an
	/// empty string, which SetWorkImage then skips.
	/// </summary>
	private string resizeImage(string thumb)
	{
	    if (!string.IsNullOrEmpty(thumb))
	    {
	        return thumb+"?x-oss-process=image/resize,m_fill,w_1010,h_568,limit_0/auto-orient,1/quality,q_90";
	    }
	    return string.Empty;
	}
	public void SetID(int id)
	{
	    // Also renames the GameObject, so id 42 gives UIIndexWorkItem_42.
	    this.gameObject.name = "UIIndexWorkItem_"+id;
	    WorkId = id;
	}
	public int GetID()
	{
	    return WorkId;
	}
	/// <summary>
	/// Adds a bonus that depends on elapsed time, with each bracket tested on its own. A null date
	/// is replaced by now, which gives zero elapsed time and no bonus, and a future date gives
	/// negative hours and also no bonus. For example, 90 minutes adds 900, 5 hours adds
	/// 1200+180=1380, and 18 hours adds 1200+360+2=1562.
	/// </summary>
	private int GetViewCount(int count, DateTime? addDateTime)
	{
	    if (count < 0){count = 0;}
	    if (addDateTime == null){addDateTime = DateTime.Now;}
	    var timeSpan = DateTime.Now - addDateTime.Value;
	    var hours = timeSpan.TotalHours;
	    var minutes = timeSpan.TotalMinutes;
	    var days = timeSpan.TotalDays;
	    if (hours > 0 && hours <= 2)
	    {
	        count += GameUtility.ToInt(Math.Floor(minutes) * 10);
	    }
	    if (hours > 2 && hours <= 8)
	    {
	        count += 20*60;
	        count += GameUtility.ToInt(Math.Floor((hours - 2) * 60) * 1);
	    }
	    if (hours > 8 && hours <= 24)
	    {
	        count += 20 * 60;
	        count += 6 * 60;
	        count += GameUtility.ToInt(Math.Floor((hours - 8) / 5) * 1);
	    }
	    // At exactly 24 hours only the hour bracket applies, because days is then 1. Past that, 36
	    // hours adds 1563+1=1564, 4 days adds 1565+100=1665, and 10 days adds 1565+250+6=1821.
	    if (days > 1 && days <= 2)
	    {
	        count += 20 * 60;
	        count += 6 * 60;
	        count += 3;
	        count += GameUtility.ToInt(Math.Floor((hours - 24) / 10) * 1);
	    }
	    if (days > 2 && days <= 7)
	    {
	        count += 20 * 60;
	        count += 6 * 60;
	        count += 3;
	        count += 2;
	        count += GameUtility.ToInt(Math.Floor(days - 2) * 50);
	    }
	    if (days > 7)
	    {
	        count += 20 * 60;
	        count += 6 * 60;
	        count += 3;
	        count += 2;
	        count += 250;
	        count += GameUtility.ToInt(Math.Floor(days - 7) * 2);
	    }
	    return count;
	}
}
