/*
 * One H5 game cell. InitItem stores the id, title and game URL, shows the title and downloads the
 * thumbnail. A click opens the loading window on its way to the web view in landscape-left. When
 * the web view is ready, an access token is built from the app key, the user token and a
 * timestamp. The token is serialised to JSON, AES-encrypted and URL-escaped, then appended with
 * the infant and course ids as a query string to the game URL. Finally this list window is hidden
 * and the page is opened, with the list set as the return window.
 */
using UnityEngine;
using UnityEngine.UI;

using PriveRia;
using PriveRia.BASE64;
using PriveRia.BASE64.Encode;

using LitJson;

public class UIChildrensStory_H5_Content : UIBaseWindow
{
    private RawImage coverImage;
    private string gameUrl;
    private string title;
    private int courseId;
    private Text gameName;

    void Awake()
    {
        // Also forces portrait here, so each instantiated cell keeps the list's orientation.
        Screen.orientation = ScreenOrientation.Portrait;

        this.gameUrl = string.Empty;
        this.title = string.Empty;
        this.courseId = 0;

        this.coverImage = GameUtility.FindDeepChild<RawImage>(gameObject, "coverImage");
        this.gameName = GameUtility.FindDeepChild<Text>(gameObject, "gameName");
        // Cleared until InitItem supplies the title.
        this.gameName.text = string.Empty;
    }

    void Start()
    {
        UIEventListener.Get(gameObject).onClick = this.ChildClickEvent;
    }

    void Update()
    {
    }

    public void InitItem(int courseId, string title, string gameUrl, string thumb)
    {
        this.courseId = courseId;
        this.title = title;
        this.gameUrl = gameUrl;

        this.setCoverImage(thumb);
        this.gameName.text = title;
    }

    public void setCoverImage(string thumb)
    {
        // A null or empty thumb skips the download, and the RawImage keeps the prefab's texture.
        if (!string.IsNullOrEmpty(thumb))
        {
            StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(thumb, (Texture2D tex) =>
            {
                RectCoverImageTexture(tex);
            }, null, true, "tmp_images", "childrens_stories_h5_", 72));
        }
    }

    void RectCoverImageTexture(Texture2D tex)
    {
        if (tex != null && this.coverImage != null)
        {
            this.coverImage.texture = tex;
        }
    }

    void ChildClickEvent(GameObject button)
    {
        ScreenOrientation screenOrientation = ScreenOrientation.LandscapeLeft;

        UILoading clt_loading = UIManager.GetInstance().ShowWindow(WindowID.WindowID_UILoading) as UILoading;
        // The same landscape-left value is passed to the loading window and later to DoView, so
        // both use one orientation.
        clt_loading.ShowLoading(WindowID.WindowID_UIShowWebView, 0.8f, screenOrientation, false, (showWindow) => {

                UIShowWebView uiShowWebViewScript = showWindow as UIShowWebView;
                // The as cast gives null if the shown window is not a UIShowWebView, and then
                // nothing happens.
                if (uiShowWebViewScript)
                {
                    // AES 密钥.!
                    AesEncryptHelper aes = new AesEncryptHelper("YOUR_AES_KEY", true); // 加密 Token
                                    
                    // The timestamp is concatenated with an empty string to turn it into a string
                    // for the token's third field.
                    string my_access_token = JsonMapper.ToJson(new Args_Token<string, string, string>(HTTPClient.GetInstance().appkey, ConfigManager.GetInstance().obj.UserToken, GameUtility.GetTimeStamp(true) + string.Empty));

                    // Escaping is needed because the cipher text goes into a URL query value.
                    string my_data = WWW.EscapeURL(aes.Encrypt(my_access_token));
                    // Example: infant 5 and course 12 give ?infantId=5&courseId=12&access_token=
                    // followed by the escaped cipher, appended directly to gameUrl.
                    my_data = string.Format("?infantId={0}&courseId={1}&access_token={2}", ConfigManager.GetInstance().obj.InfantId, this.courseId, my_data);
                    
                    string showURL = this.gameUrl + my_data;

                    // The list is hidden before the page opens, and SetReturnWindowId names the
                    // list as the window the web view goes back to.
                    UIManager.GetInstance().HideWindow(WindowID.WindowID_UIChildrensStory_H5);
                    uiShowWebViewScript.SetReturnWindowId(WindowID.WindowID_UIChildrensStory_H5);
                    uiShowWebViewScript.DoView(showURL, this.title, screenOrientation, false, false);

                }
        });
    }
}
