/*
 * Runs the share screen for the item that ClassManager selects with nowId. Picking one of three
 * toggles swaps the preview background sprite, stores template number 1 to 3 on that item, and
 * asks the Upload3 window to update its template. OnUIShow restores the sprite and toggle from the
 * stored number, and the preview button opens a web page whose query string is built from the
 * item's fields. A separate toggle plays a piano clip through the VoiceManager on the ARVoice
 * object, and hiding the window stops playback.
 */
using UnityEngine;
using PriveRia;
using UnityEngine.UI;
using System.IO;
using cn.sharesdk.unity3d;

public class UIShare : UIBaseWindow
{

    /// <summary>
    /// Set by Copy2SDpath to share.png under the persistent data path.
    /// </summary>
    string imagePath;
    private Toggle toggle1;
    private Toggle toggle2;
    private Toggle toggle3;
    /// <summary>
    /// Stays null when no ARVoice object exists; PlayVoice and OnUIHide check it before use.
    /// </summary>
    VoiceManager script;
    /// <summary>
    /// Clip path table in which only index 0 is filled, in Awake.
    /// </summary>
    string[] playVoice = new string[50];
    public UIShare()
        : base()
    {}

    void Awake()
    {

        BtnOnClick("UIShare_ShareBtn", OnClick);
        BtnOnClick("UIShare_UpViewBtn", OnClick);
        BtnOnClick("UIShare_BackBtn", OnClick);
        BtnOnClick("UIShare_UPLoadBtn", OnClick);
        // ToggleOnClick returns the toggle, so OnUIShow can switch on the one that matches the
        // stored template.
        toggle1 = ToggleOnClick("UIShare_Toggle1", OnClick);
        toggle2 = ToggleOnClick("UIShare_Toggle2", OnClick);
        toggle3 = ToggleOnClick("UIShare_Toggle3", OnClick);
        playVoice[0] = "mp3/music/Piano1";
        GameObject VoiceObject = GameObject.Find("ARVoice");
        if (VoiceObject)
        {
            script = VoiceObject.GetComponent<VoiceManager>();
        }
        GameObject btnObj = GameUtility.FindDeepChild(this.gameObject, "UIShare_Toggle").gameObject;
        Toggle toggle = btnObj.GetComponent<Toggle>();
        // The lambda captures btnObj so OnValueChanged can check the sender's name; this toggle
        // bypasses OnClick.
        toggle.onValueChanged.AddListener((bool isOn) => { OnValueChanged(isOn, btnObj); });
    }

    /// <summary>
    /// Writes share.png only when it is missing: the share texture is loaded from Resources,
    /// encoded to PNG and saved. The bytes are taken before Compress runs, so the file holds the
    /// encoded pixels from before compression.
    /// </summary>
    private void Copy2SDpath()
    {
        //图片的本机路径 
        imagePath = Application.persistentDataPath + "/share.png";
        // An existing file is kept as is, even if the resource has changed since it was written.
        if (!File.Exists(imagePath))
        {
            Texture2D tex =Resources.Load("share") as Texture2D ;
            if (tex != null)
            {
                //将 Texture2D 对象编码成 PNG 文件格式。 
                byte[] bytes = tex.EncodeToPNG();
                if (bytes != null)
                {
                    tex.Compress(true);
                    tex.Apply();
                    File.WriteAllBytes(imagePath, bytes);
                }
            }
        }
    }

     /// <summary>
     /// Dispatches by the clicked object's name; the three template toggles map to ChangeBack with
     /// numbers 1 to 3.
     /// </summary>
     void OnClick(GameObject go)
    {
         if (go.name == "UIShare_ShareBtn")
         {

         }
         else if (go.name == "UIShare_UpRedBtn")
         {
             Image image = GameObject.Find("UIShare_Image").GetComponent<Image>();
             Sprite scprite = Resources.Load("Res/H5_BG_001", typeof(Sprite)) as Sprite;
             image.sprite = scprite;
             ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).TemplateId = 1;
         }
         else if (go.name == "UIShare_UpGreenBtn")
         { 
             Image image = GameObject.Find("UIShare_Image").GetComponent<Image>();
             Sprite scprite = Resources.Load("Res/H5_BG_002", typeof(Sprite)) as Sprite;
             image.sprite = scprite;
             ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).TemplateId = 2;
         }
         else if (go.name == "UIShare_UpBlueBtn")
         {
             Image image = GameObject.Find("UIShare_Image").GetComponent<Image>();
             Sprite scprite = Resources.Load("Res/H5_BG_003", typeof(Sprite)) as Sprite;
             image.sprite = scprite;
             ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).TemplateId = 3;
         }
         else if (go.name == "UIShare_UpViewBtn")
         {
             // Opens the URL built by SendUrl through Application.OpenURL, so the page shows
             // outside the app.
             Application.OpenURL(SendUrl());
         }
         else if (go.name == "UIShare_BackBtn")
         {
             OnUIHide();
         }
         else if (go.name == "UIShare_UPLoadBtn")
         {
             // Upload and Back do the same thing: both only hide the window.
             OnUIHide();
         }
         else if (go.name == "UIShare_Toggle1")
         {
             ChangeBack(1);

         }
         else if (go.name == "UIShare_Toggle2")
         {
             ChangeBack(2);

         }
         else if (go.name == "UIShare_Toggle3")
         {

             ChangeBack(3);

        }
    }
    /// <summary>
    /// Maps the template number to a sprite (1 to H5_BG_001, 2 to H5_BG_002, 3 to H5_BG_003) and
    /// stores the number on the current item. Any other id leaves both unchanged but still
    /// refreshes Upload3. GetGameWindow must return the Upload3 window, because its result is used
    /// directly.
    /// </summary>
    void ChangeBack(int id)
     {
         if (id == 1)
         {
             Image image = GameObject.Find("UIShare_Image").GetComponent<Image>();
             Sprite scprite = Resources.Load("Res/H5_BG_001", typeof(Sprite)) as Sprite;
             image.sprite = scprite;
             ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).TemplateId = 1;
         }
         else if (id == 2)
         {
             Image image = GameObject.Find("UIShare_Image").GetComponent<Image>();
             Sprite scprite = Resources.Load("Res/H5_BG_002", typeof(Sprite)) as Sprite;
             image.sprite = scprite;
             ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).TemplateId = 2;
         }
         else if (id == 3)
         {
             Image image = GameObject.Find("UIShare_Image").GetComponent<Image>();
             Sprite scprite = Resources.Load("Res/H5_BG_003", typeof(Sprite)) as Sprite;
             image.sprite = scprite;
             ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).TemplateId = 3;
         }
         UIUpload3 script = (UIUpload3)UIManager.GetInstance().GetGameWindow(WindowID.WindowID_Upload3);
         script.UpdateTemplate();
     }
     /// <summary>
     /// The clip plays only when this toggle turns on; turning it off does nothing here.
     /// </summary>
     public void OnValueChanged(bool ison, GameObject sender)
     {
         if (sender.name == "UIShare_Toggle"&&ison==true)
         {
             PlayVoice(playVoice[0]);
         }
     }
    /// <summary>
    /// Logs the outcome of a share request: the whole result table as JSON on success, its stack
    /// and msg entries on failure, and a note on cancel. Any other state is ignored.
    /// </summary>
    private void OnShareResultHandler(int reqID, ResponseState state, PlatformType type, System.Collections.Hashtable result)
    {
        if (state == ResponseState.Success)
        {
            print("share successfully - share result :");
            print(MiniJSON.jsonEncode(result));
        }
        else if (state == ResponseState.Fail)
        {
            print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel !");
        }
    }
    /// <summary>
    /// Builds the preview address from WebSiteUrl plus "Artwork?" and the current item's fields.
    /// Text fields are URL-escaped, while MusicId and TemplateId are appended as they are, so
    /// TemplateId 2 ends the URL with bg=bg2.
    /// </summary>
    string SendUrl()
    {
        string url = HTTPClient.GetInstance().WebSiteUrl + "Artwork?" + "TvThumb=" + WWW.EscapeURL(ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).TvThumb)
            + "&MusicId=" + ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).MusicId
            + "&VideoURL=" + WWW.EscapeURL(ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).VideoURL)
            + "&AudioURL=" + WWW.EscapeURL(ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).AudioURL)
            + "&ImgURL=" + WWW.EscapeURL(ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).ImgURL)
            + "&Title=" + WWW.EscapeURL(ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).Title)
             + "&Describ=" + WWW.EscapeURL(ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).Describ)
            + "&Introduce=" + WWW.EscapeURL(ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).Introduce)
            + "&bg=bg" + ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).TemplateId;
        return url;
    }
    public override void OnUIShow()
    {
        // Restores the preview from the stored template. A value outside 1 to 3 leaves the image
        // and all three toggles unchanged.
        Image image = GameObject.Find("UIShare_Image").GetComponent<Image>();
        switch (ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId).TemplateId)
        {
            case 1:       
                Sprite scprite = Resources.Load("Res/H5_BG_001", typeof(Sprite)) as Sprite;
                image.sprite = scprite;
                toggle1.isOn = true;
                break;
            case 2:
                scprite = Resources.Load("Res/H5_BG_002", typeof(Sprite)) as Sprite;
                image.sprite = scprite;
                toggle2.isOn = true;
                break;
            case 3:
                scprite = Resources.Load("Res/H5_BG_003", typeof(Sprite)) as Sprite;
                image.sprite = scprite;
                toggle3.isOn = true;
                break;
            default:
                break;
        }

    }
    /// <summary>
    /// Hides the window and, if a voice manager was found, calls Stop(0), matching the 0 passed to
    /// Play.
    /// </summary>
    public override void OnUIHide()
    {
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIShare);
        if (script)
        {
            script.Stop(0);

        }
    }
    /// <summary>
    /// Always logs the path, but plays it with arguments 0 and false only when the voice manager
    /// exists.
    /// </summary>
    void PlayVoice(string voice)
    {

        Debug.Log("PlayVoice:" + voice);
        if (script)
        {
            script.Play(voice, 0, false);

        }
    }

}
