/*
 * Fills one news card from a NewsFeatured model and lets the user toggle collect and like on it.
 * SetInit writes the id, texts and counters at once, then starts coroutines that download the
 * thumbnail and publisher avatar and assign them when they arrive. Each counter is paired with a
 * default and an active icon, and whichever icon is visible is the card's record of whether the
 * item is collected or liked. A button click sends a request carrying NewsId, and on success the
 * response handler swaps the visible icon and moves the counter by one.
 */
using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using PriveRia;


public class UIIndexNewsItem : UIBaseWindow
{
    public RawImage NewsImage;
    public Text NewsTitleText;
    public Text NewsDescText;
    public RawImage NewsPublisherAvatatImage;
    public Text NewsPublisherText;
    public Text NewsPublisherDesc;
    public Text collectCount;
    public GameObject collect_default;
    public GameObject collect_active;
    public Text likeCount;
    public GameObject like_default;
    public GameObject like_active;
    public Text lookCount;
    public GameObject collection_add;
    public GameObject like_add;
    /// <summary>
    /// Content id sent with collect and like requests; stays zero until SetID runs.
    /// </summary>
    private int NewsId;
    
    void Awake()
    {
        NewsId = 0;
        // OnClick tells the buttons apart by GameObject name, so these children must be named
        // exactly btn_collect and btn_like.
        BtnOnClick("btn_collect", OnClick);
        BtnOnClick("btn_like", OnClick);
    }

    public void  SetInit(NewsFeatured model)
    {
        SetID(model.Id);
        SetNewsTitleText(model.Title);
        // An empty Intro leaves whatever text NewsDescText already showed.
        if (!string.IsNullOrEmpty(model.Intro))
        {
            SetNewsDescText(model.Intro);
        }
        
        SetNewsPublisherText(model.EditUser);
        string str =  string.Format("发布于   {0}", model.EditDate);
        SetNewsPublisherDesc(str);
        
        // A positive CollectionInfantCount or LikeInfantCount selects the active icon, which the
        // response handlers later read to decide whether to add or subtract.
        SetNewsCollectCount(model.CollectionCount, model.CollectionInfantCount);
        SetNewsLikeCount(model.LikeCount, model.LikeInfantCount);
        SetNewsImage(model.Thunb);
        SetNewsPublisherAvatatImage(model.Avatar);
        SetLookCount(model.LookCount);
    }
    
    
    /// <summary>
    /// Download callback; a null texture or a missing RawImage leaves the current texture in place.
    /// </summary>
    private void RectNewsImageTexture(Texture2D tex)
    {
        if (tex != null && NewsImage != null)
        {
            this.NewsImage.texture = tex;
        }
    }
    public void SetNewsImage(string thumb)
    {
        if (!string.IsNullOrEmpty(thumb))
        {
            // The image arrives asynchronously, so it can appear after SetInit has returned.
            StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(thumb, RectNewsImageTexture, null, true, "tmp_images", "index_news_", 72));
        }
    }
    
    public void SetNewsTitleText(string str)
    {
        if(string.IsNullOrEmpty(str) || str == "null"){str = string.Empty;}
        NewsTitleText.text = str;
    }
    
    
    public void SetNewsCollectCount(int collCount, int collInfantCount)
    {
        // Negative counts display as 0, so -3 shows "0"; the second count matters only as greater
        // than zero or not.
        if (collCount < 0){collCount = 0;}
        if (collInfantCount < 1){collInfantCount = 0;}
        
        collectCount.text = collCount.ToString();
        if (collInfantCount > 0)
        {
            collect_default.SetActive(false);
            collect_active.SetActive(true);
        }
        else
        {
            collect_default.SetActive(true);
            collect_active.SetActive(false);
        }
    }
    
    
    public void SetNewsLikeCount(int count, int likeInfantCount)
    {
        if (count < 0){count = 0;}
        if (likeInfantCount < 1){likeInfantCount = 0;}
        
        likeCount.text = count.ToString();
        if (likeInfantCount > 0)
        {
            like_default.SetActive(false);
            like_active.SetActive(true);
        }
        else
        {
            like_default.SetActive(true);
            like_active.SetActive(false);
        }
    }
    
    public void SetNewsDescText(string str)
    {
        if(string.IsNullOrEmpty(str) || str == "null"){str = string.Empty;}
        NewsDescText.text = str;
    }
    
    private void RectNewsPublisherAvatatImageTexture(Texture2D tex)
    {
        if (tex != null && NewsPublisherAvatatImage != null)
        {
            this.NewsPublisherAvatatImage.texture = tex;
        }
    }
    public void SetNewsPublisherAvatatImage( string thumb)
    {
        if (!string.IsNullOrEmpty(thumb))
        {
            StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(thumb, RectNewsPublisherAvatatImageTexture, null, true, "tmp_images", "my_avatar_", 72));
        }
    }
    
    public void  SetNewsPublisherText(string str)
    {
        NewsPublisherText.text = str;
    }
    
    public void  SetNewsPublisherDesc(string str)
    {
        NewsPublisherDesc.text = str;
    }
    
    
    public void SetID(int id)
    {
        NewsId = id;
    }
    public int GetID()
    {
        return NewsId;
    }
    
    public void SetLookCount(int count)
    {
        if (count < 0){count = 0;}
        lookCount.text = count.ToString();
    }
    
    /// <summary>
    /// Both requests send Type 1, the InfantId from ConfigManager converted with GameUtility.ToInt,
    /// and this card's NewsId as ContentID.
    /// </summary>
    private void OnClick(GameObject go)
    {
        switch (go.name)
        {
            case "btn_collect":
                InfantCollectionAdd Paramter = new InfantCollectionAdd();
                Paramter.Type = 1;
                Paramter.InfantId = GameUtility.ToInt(ConfigManager.GetInstance().obj.InfantId);
                Paramter.ContentID = NewsId;
                StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_InfantCollectionAdd, Paramter, RectCollectMsg));
                break;
            case "btn_like":
                InfantLikeAdd LikeParamter = new InfantLikeAdd();
                LikeParamter.Type = 1;
                LikeParamter.InfantId = GameUtility.ToInt(ConfigManager.GetInstance().obj.InfantId);
                LikeParamter.ContentID = NewsId;
                StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_InfantLikeAdd, LikeParamter, RectLikeMsg));
                break;
        }
    }
    
    /// <summary>
    /// Acts only on ReturnCode 1; any other code leaves the card unchanged. The counter is reparsed
    /// from its own text, so a card showing 5 with the default icon becomes 6 with the active icon,
    /// and a second successful call takes it back to 5.
    /// </summary>
    private void RectCollectMsg(JSONNode N)
    {
        var state = N["ReturnCode"].AsInt;
        if (state == 1)
        {
            if (collect_default.activeSelf)
            {
                collectCount.text = (GameUtility.ToInt(collectCount.text) + 1).ToString();
                collect_default.SetActive(false);
                collect_active.SetActive(true);
            }
            else if(collect_active.activeSelf)
            {
                collectCount.text = (GameUtility.ToInt(collectCount.text) - 1).ToString();
                collect_default.SetActive(true);
                collect_active.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// Same toggle as RectCollectMsg, except that adding a like also activates like_add.
    /// </summary>
    private void RectLikeMsg(JSONNode N)
    {
        var state = N["ReturnCode"].AsInt;
        if (state == 1)
        {
            if (like_default.activeSelf)
            {
                likeCount.text = (GameUtility.ToInt(likeCount.text) + 1).ToString();
                like_default.SetActive(false);
                like_active.SetActive(true);
                like_add.SetActive(true);
            }
            else if(like_active.activeSelf)
            {
                
                likeCount.text = (GameUtility.ToInt(likeCount.text) - 1).ToString();
                like_default.SetActive(true);
                like_active.SetActive(false);
            }
        }
    }
}
