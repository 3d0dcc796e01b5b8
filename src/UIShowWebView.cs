/*
 * Hosts a full-screen UniWebView page inside a UI window and bridges it to native features. DoView
 * sizes the view rect, sets the title bar and loads the URL through ShowWeb. Pages call back
 * through the "childmakersview" URL scheme, and OnReceivedMessage dispatches each message path to
 * navigation, sharing, title changes or microphone record, playback and upload. Results go back to
 * the page by evaluating JavaScript, while repeated Invoke polling reports volume and playback
 * state. Closing the window tears down the web view, stops recording, cancels all invokes and
 * reopens returnWindowID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Assets.Scripts.UIModule;
using cn.sharesdk.unity3d;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using PriveRia;

// uniwebview扩展
public class UIShowWebView : UIBaseWindow {
    /// <summary>
    /// Set by ShowWeb and cleared by CloseWeb, so a null value means no page is loaded.
    /// </summary>
    private UniWebView webView = null;
    private RectTransform showViewContent;

    /// <summary>
    /// Set only when the app pauses while a page is visible, so OnApplicationPause shows the view
    /// again on resume.
    /// </summary>
    private bool isNeedResume = false;
    private bool isShow = false;
    /// <summary>
    /// Window reopened by OnUIHide; it stays Home unless SetReturnWindowId is called before
    /// closing.
    /// </summary>
    private WindowID returnWindowID = WindowID.WindowID_Home;
    private bool isShowMainMenuTab = false;
    public GameObject webViewObject;
    public GameObject topBgObject;
    public GameObject topBgShareObject;

    public Text topMainTitle;
    public GameObject loadingSpinner;

    /// <summary>
    /// The four share fields are filled by SetShareConfig from a page message and read by DoShare.
    /// </summary>
    private string share_content = string.Empty;
    private string share_title = string.Empty;
    private string share_thumb = string.Empty;
    private string share_url = string.Empty;

    private bool isShowTopBG = false;

    ShareSDK ssdk;
    private string UploadAudioUrl;
    private string shareImagePath = string.Empty;

    /// <summary>
    /// 初始化.
    /// </summary>
    private void Awake() {
        // The UniWebView component is added to this same object later, and its rect gives the
        // view's position and insets.
        showViewContent = webViewObject.GetComponent<RectTransform>();
        // 监听选项卡按钮点击事件
        BtnOnClick("UIShowWebView_BackBtn", OnClick);
        // Both buttons go to one handler that tells them apart by GameObject name.
        BtnOnClick("UIShowWebView_ShareBtn", OnClick);
        InitShareSdk();
    }

    /// <summary>
    /// 点击事件.
    /// </summary>
    /// <param name="go">按键.</param>
    private void OnClick(GameObject go) {
        if (go.name == "UIShowWebView_BackBtn") {
            OnUIHide();
        } else if (go.name == "UIShowWebView_ShareBtn") {
            DoShare();
        }
    }
    /// <summary>
    /// 打开窗口触发调用此方法，可重写该方法
    /// </summary>
    public override void OnUIShow() {
        // The frame rate drops to 10 while the page is open and CloseWebView sets it back to 30.
        CanInvokeUpdateCheck = false;
        loadingSpinner.SetActive(true);
        Application.targetFrameRate = 10;
    }

    /// <summary>
    /// 关闭窗口触发调用此方法，可重写该方法
    /// </summary>
    public override void OnUIHide() {
        // Tearing down the view and stopping the microphone first means no callback or polling
        // method runs against a destroyed view.
        CloseWebView();
        MicroPhoneManger mps = MicroPhoneManger.getInstance();
        mps.StopRecord();
        // With no argument this cancels every pending invoke on the component, including the
        // volume and playback polls.
        CancelInvoke();
        // The detailed course page is reached through the loading window in portrait with a 0.8
        // delay value, while any other return target is shown directly.
        if (returnWindowID == WindowID.WindowID_UIDetailedCourse) {
            UILoading ui = (UILoading)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UILoading);
            ui.ShowLoading(WindowID.WindowID_UIDetailedCourse, 0.8f, ScreenOrientation.Portrait, false);
        } else {
            UIManager.GetInstance().ShowWindow(returnWindowID);
            // The main menu tab comes back only if DoView asked for it and the return target is
            // not the AR creation window.
            if (returnWindowID != WindowID.WindowID_ARCreat && isShowMainMenuTab) {
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMainMenu);
            }
        }
    }

    /// <summary>
    /// Safe to call with no view loaded, and it also hides this window through the UI manager.
    /// </summary>
    private void CloseWebView() {
        if (webView != null) {
            CloseWeb();
        }
        Application.targetFrameRate = 30;
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIShowWebView);
    }

    private void Update() {
    }

    /// <summary>
    /// 显示页面.
    /// </summary>
    /// <param name="url">附带参数的路径地址.</param>
    /// <param name="mainTitle">标题名字.</param>
    public void DoView(string url, string mainTitle, ScreenOrientation screenOrientation, bool isShowMainMenu = false, bool isShowTopTitle = false) {
        isShowMainMenuTab = isShowMainMenu;
        isShowTopBG = isShowTopTitle;
        SetTopMainTitle(mainTitle);
        int offsetY = 0;
        // Only portrait resizes the root to the logical screen size; other orientations keep their
        // current size.
        if (screenOrientation == ScreenOrientation.Portrait) {
            GetComponent<RectTransform>().sizeDelta = new Vector2(GameUtility.LogicWidth, GameUtility.LogicHeight);
        }

        // With the top bar the view moves down by the nav height; without it a non-portrait layout
        // shifts up by the status bar height, and portrait stays at 0.
        if (isShowTopBG) {
            topBgObject.SetActive(true);
            offsetY = GameUtility.GetNavTopHeight();
        } else {
            if (screenOrientation != ScreenOrientation.Portrait) {
                offsetY = -GameUtility.GetStatusBarHeight();
            }
        }
        UniWebViewHelper.AdjustWebViewRectSizeAndPos(showViewContent, offsetY);

        // A URL of zero or one character loads nothing and leaves the spinner as OnUIShow set it.
        if (url.Length > 1) {
            ShowWeb(url);
        }
    }

    public void SetReturnWindowId(WindowID returnWin) {
        returnWindowID = returnWin;
    }

    public void SetTopMainTitle(string title) {
        // H5传过来什么，就要显示什么，不要做修改
        topMainTitle.text = title;
    }

    private void ShowWeb(string url) {
        // An existing component is reused, so event handlers, insets and the URL scheme are
        // attached only when a new component is added, which keeps them from being subscribed
        // twice.
        webView = webViewObject.GetComponent<UniWebView>();
        if (webView == null) {
            webView = webViewObject.AddComponent<UniWebView>();

            webView.OnLoadComplete += OnLoadComplete;
            webView.OnReceivedKeyCode += OnReceivedKeyCode;
            webView.OnWebViewShouldClose += OnWebViewShouldClose;
            webView.OnReceivedMessage += OnReceivedMessage;
            webView.insets = UniWebViewHelper.GetUniWebViewInsets(showViewContent);
            webView.SetShowSpinnerWhenLoading(false);
            // Navigation to this scheme arrives in OnReceivedMessage instead of loading as a page.
            webView.AddUrlScheme("childmakersview");
        }
        webView.Load(url);
        webView.Show(true);
        isShow = true;
    }

    private void CloseWeb() {
        webView.Hide();
        // Unity's Destroy takes effect at the end of the frame, so the cache and cookie calls
        // below still reach the component.
        Destroy(webView);
        webView.CleanCache();
        webView.CleanCookie();
        webView = null;
        isShow = false;
    }

    void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus) {
            // isShow prevents calling Hide on a null view when the app pauses with no page loaded.
            if (isShow) {
                webView.Hide();
                isNeedResume = true;
            }
        } else {
            if (isNeedResume) {
                webView.Show();
            }
            isNeedResume = false;
        }
    }

    /// <summary>
    /// 页面展示回调
    /// </summary>
    /// <param name="webView"></param>
    /// <param name="success"></param>
    /// <param name="errorMessage"></param>
    void OnLoadComplete(UniWebView webView, bool success, string errorMessage) {
        loadingSpinner.SetActive(false);
        if (success) {
            webView.EvaluatingJavaScript("uniWebViewInit()");

            Debug.Log("webView LoadComplete");
        } else {
            webView.Hide(true);
            topBgObject.SetActive(true);

            Toast toast = Toast.GetInstance("网络连接错误，请检查网络");
            toast.DisplayUnityToast("Canvas", 3f, string.Empty, -280);

            Debug.LogError("Something wrong in web view loading: " + errorMessage);
        }
    }

    /// <summary>
    /// 关闭时的回调
    /// </summary>
    /// <param name="webView"></param>
    /// <returns></returns>
    bool OnWebViewShouldClose(UniWebView webView) {
        Debug.Log("##############################OnWebViewShouldClose");
        OnUIHide();
        return true;
    }

    /// <summary>
    /// Only logs; the back key does not close anything here.
    /// </summary>
    void OnReceivedKeyCode(UniWebView webView, int keyCode) {
        Debug.Log("OnReceivedKeyCode:" + keyCode);
        // Back button does not work for iOS Webview.
        if (keyCode == 4 /* AndroidKeyCode.KEYCODE_BACK */) {
            Debug.Log("OnReceivedKeyCode________________Close");
        }
    }

    /// <summary>
    /// schema回调
    /// </summary>
    /// <param name="webView">web view</param>
    /// <param name="message">结构化message对象</param>
    /// <see cref="UniWebViewMessage"/>
    void OnReceivedMessage(UniWebView webView, UniWebViewMessage message) {
        Debug.Log(message.rawMessage);
        if (message.path == "back") {
            OnUIHide();
        } else if (message.path == "share") {
            DoShare();
        } else if (message.path == "openurl") {
            string redirectUrl = GameUtility.GetOrDefault(message.args, "url");
            // patch redirectUrl
            if (redirectUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase)) {
                redirectUrl = "http://" + redirectUrl.Substring("http://".Length);
            } else if (redirectUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) {
                redirectUrl = "https://" + redirectUrl.Substring("https://".Length);
            } else {
                redirectUrl = "http://" + redirectUrl;
            }

            // Requires http or https, at least one dotted host label, and an optional path made of
            // word characters, hyphens, spaces and . / ? % & =; a URL that fails, such as one with
            // a port or '#', is silently not opened.
            const string urlRegex = @"^http(s)?://([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?$";
            if (Regex.IsMatch(redirectUrl, urlRegex)) {
                Application.OpenURL(redirectUrl);
            }
        } else if (message.path == "redirect") {
            string windowId = GameUtility.GetOrDefault(message.args, "windowid");
            // A missing or unparsable orientation falls back to portrait, and mainmenu falls back
            // to 0.
            int orientation = GameUtility.ToInt(GameUtility.GetOrDefault(message.args, "orientation"), (int)ScreenOrientation.Portrait);
            int mainmenu = GameUtility.ToInt(GameUtility.GetOrDefault(message.args, "mainmenu"), 0);
            ScreenOrientation toOrientation = GameUtility.EnumParse<ScreenOrientation>(orientation);

            // The return comes before the loading window is shown, so a redirect with no window id
            // changes nothing.
            if (string.IsNullOrEmpty(windowId)) {
                return;
            }

            WindowID toWindow = GameUtility.EnumParse<WindowID>(windowId);

            UILoading scriptUILoading = (UILoading)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UILoading);
            // Opening another web page closes this view first and then calls DoView on the newly
            // loaded window, keeping the main-menu flag and showing the top bar only when fixnav
            // is 1.
            if (toWindow == WindowID.WindowID_UIShowWebView) {
                if (webView != null) {
                    CloseWeb();
                }
                string loadurl = GameUtility.GetOrDefault(message.args, "loadurl");
                string loadtitle = GameUtility.GetOrDefault(message.args, "loadtitle");
                int fixnav = GameUtility.ToInt(GameUtility.GetOrDefault(message.args, "fixnav"), 0);
                scriptUILoading.ShowLoading(toWindow, 0.6f, toOrientation, false, delegate (UIBaseWindow uiBase) {
                    UIShowWebView scriptUIWeb = (UIShowWebView)uiBase;
                    scriptUIWeb.DoView(loadurl, loadtitle, toOrientation, isShowMainMenuTab, fixnav == 1);
                });
            } else if (toWindow == WindowID.WindowID_UIPreView) {
                toOrientation = ScreenOrientation.Portrait;
                string wid = GameUtility.GetOrDefault(message.args, "h5workid");
                if (string.IsNullOrEmpty(wid)) {
                    return;
                }
                int workid = GameUtility.ToInt(wid);

                scriptUILoading.ShowLoading(toWindow, 0.6f, toOrientation, false, delegate (UIBaseWindow uiBase) {
                    UIPreView scriptUIPreView = (UIPreView)uiBase;
                    scriptUIPreView.DoView(workid, WindowID.WindowID_Home, true);
                    CloseWebView();
                });
            } else if (toWindow == WindowID.WindowID_UIPublicShow){
                toOrientation = ScreenOrientation.Portrait;
                scriptUILoading.ShowLoading(toWindow, 0.6f, toOrientation, false, delegate (UIBaseWindow uiBase) {
                    UIPublicShow scriptPublic = (UIPublicShow)uiBase;
                    // The public show window returns to whichever menu window is current instead
                    // of to this page.
                    scriptPublic.SetReturnWindowId(GlbUIControl.CurrentMenuWindowID);
                    CloseWebView();
                });
            } else {
                // Any other window loads without a callback, this view closes right away, and the
                // main menu tab opens only when mainmenu is 1.
                scriptUILoading.ShowLoading(toWindow, 0.6f, toOrientation, false);
                if (mainmenu == 1) {
                    UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMainMenu);
                }
                CloseWebView();
            }
        } else if (message.path == "setshareconfig") {
            // These keys are read with the indexer instead of GetOrDefault, so the page has to
            // send every one of them; only "1" enables the share button.
            string btnstatus = message.args["btnenable"];
            if (btnstatus == "1") {
                topBgShareObject.SetActive(true);
            } else {
                topBgShareObject.SetActive(false);
            }
            string title = message.args["sharetitle"];
            string content = message.args["sharedesc"];
            string thumb = message.args["sharethumb"];
            SetShareConfig(title, content, thumb);
        } else if (message.path == "setwindowtitle") {
            string title = message.args["title"];
            SetTopMainTitle(title);
        } else if (message.path == "StartRecord") {
            MicroPhoneManger mps = MicroPhoneManger.getInstance();
            string panelIndex = message.args["PanelIndex"];
            mps.StartRecord();
            // Volume polling starts after 1 second and repeats every 0.1 seconds until StopRecord
            // cancels it.
            InvokeRepeating("GetVolume",1f,0.1f);
        } else if (string.Equals(message.path, "StopRecord")) {
            string panelIndex = message.args["PanelIndex"];
            // Stopping runs as a coroutine because saving is followed by an upload that has to
            // finish before the page gets the remote URL.
            StartCoroutine(stopRecord(panelIndex));
        } else if (string.Equals(message.path, "PlayRecord")) {
            MicroPhoneManger mps = MicroPhoneManger.getInstance();
            string panelIndex = message.args["PanelIndex"];
            string path = message.args["path"];
            mps.PlayWavFile(path, false);
            // PlayRecord and StopPlay poll with RecordIsPlaying, while Rplay polls with
            // RecordPlayTheNext, which tells the page to move on to the next clip.
            InvokeRepeating("RecordIsPlaying",0.1f,0.1f);
        } else if (string.Equals(message.path, "Rplay")) {
            MicroPhoneManger mps = MicroPhoneManger.getInstance();
            string panelIndex = message.args["PanelIndex"];
            string path = message.args["path"];
            mps.PlayWavFile(path, false);
            InvokeRepeating("RecordPlayTheNext",0.1f,0.1f);
        } else if (string.Equals(message.path, "StopPlay")) {
            MicroPhoneManger mps = MicroPhoneManger.getInstance();
            mps.PauseOrContinuePlayRecord();
            InvokeRepeating("RecordIsPlaying",0.1f,0.1f);
        }
    }

    public void GetVolume () {
        MicroPhoneManger mps = MicroPhoneManger.getInstance();
        // The volume is rounded up and sent as a quoted string, so 3.2 reaches the page as '4'.
        webView.EvaluatingJavaScript("Theplayloop(" + "'" + Math.Ceiling(mps.Volume).ToString() + "'" + ")");
    }

    public void RecordIsPlaying() {
        MicroPhoneManger mps = MicroPhoneManger.getInstance();
        // Polls every 0.1 seconds; the first check that sees playback has stopped notifies the
        // page once and then cancels all invokes.
        if (!mps.isPlay) {
            webView.EvaluatingJavaScript("IsPlayingEnd()");
            CancelInvoke();
        }
    }

    public void RecordPlayTheNext() {
        MicroPhoneManger mps = MicroPhoneManger.getInstance();
        if (!mps.isPlay) {
            webView.EvaluatingJavaScript("PlayTheNext()");
            CancelInvoke();
        }
    }

    private IEnumerator stopRecord(string PanelIndex) {
        MicroPhoneManger mps = MicroPhoneManger.getInstance();
        mps.StopRecord();
        CancelInvoke("GetVolume");
        // The name is a two-digit year timestamp down to the second, so two saves within the same
        // second produce the same name.
        string fileName = DateTime.Now.ToString("yyMMddHHmmss");
        string savePath = mps.SaveByH5Game(fileName);
        // The page first gets the local path with an empty third argument, so it can use the clip
        // before the upload finishes.
        webView.EvaluatingJavaScript("ToJsPanelsoundLocal(" + "'" +  PanelIndex + "'" + "," + "'" + savePath + "'" + "," + "'" + "'" + ")");
        // Cleared before the upload so a URL from an earlier recording is never reported for this
        // one.
        UploadAudioUrl = null;
        yield return StartCoroutine(UploadRecord(savePath));
        // On a read or upload failure the page keeps only the local path, and the volume poll was
        // already cancelled above.
        if (string.IsNullOrEmpty(UploadAudioUrl)) {
            yield break;
        } else {
            webView.EvaluatingJavaScript("ToJsPanelsound(" + "'" + PanelIndex + "'" + "," + "'" + savePath + "'" + "," + "'" + UploadAudioUrl + "'" + ")");
            CancelInvoke();
        }
    }

    private IEnumerator UploadRecord(string path) {
        // The saved file is read back through WWW with a file URL so its bytes can be posted.
        path = "file:///" + path;
        WWW www = new WWW(path);
        yield return www;
        if (www.error != null) {
            Debug.Log("LoadFile Error:" + www.error);
        } else if (www.isDone) {
            List<KeyValuePair<string, object>> postAudio = new List<KeyValuePair<string, object>>();
            postAudio.Add(new KeyValuePair<string, object>("File", www.bytes));
            string fileKind = ".wav";

            // The bytes go under the "File" key with a ".wav" kind, and UploadAudioUrl is set only
            // when the reply Message is "OK" and Data.FileUrl is non-empty.
            yield return StartCoroutine(HTTPClient.GetInstance().SendMessageByDic(HTTPApiID.HTTPApiID_UploadFile, postAudio, delegate (JSONNode N) {
                string message = (string)N["Message"];
                if (message == "OK") {
                    string url = (string)N["Data"]["FileUrl"];
                    if (!string.IsNullOrEmpty(url)) {
                        UploadAudioUrl = url;
                    }
                }
            }, true, fileKind));
        }
    }

    /// <summary>
    /// ShareSDK
    /// </summary>
    private void InitShareSdk() {
        ssdk = gameObject.GetComponent<ShareSDK>();
        ssdk.authHandler = new ShareSDK.EventHandler((int reqID, ResponseState state, PlatformType type, Hashtable result) => {
        });
        ssdk.shareHandler = new ShareSDK.EventHandler((int reqID, ResponseState state, PlatformType type, Hashtable result) => {
            if (state == ResponseState.Success) {
                print("share successfully - share result :");
                print(MiniJSON.jsonEncode(result));
            } else if (state == ResponseState.Fail) {
                print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
            } else if (state == ResponseState.Cancel) {
                print("cancel !");
            }
        });
        ssdk.showUserHandler = new ShareSDK.EventHandler((int reqID, ResponseState state, PlatformType type, Hashtable result) => {
        });
        ssdk.getFriendsHandler = new ShareSDK.EventHandler((int reqID, ResponseState state, PlatformType type, Hashtable result) => {
        });
        ssdk.followFriendHandler = new ShareSDK.EventHandler((int reqID, ResponseState state, PlatformType type, Hashtable result) => {
        });
    }

    private void DoShare() {
        // When the config manager's show state is 0 sharing does nothing at all.
        if (ConfigManager.GetInstance().ShowState() == 0) {
            return;
        }
        ShareContent content = new ShareContent();
        content.SetTitle(share_title);
        content.SetTitleUrl(share_url);
        content.SetText(share_content);
        content.SetComment("儿童创客");
        content.SetUrl(share_url);
        // With no thumbnail from the page, a bundled image copied to persistent storage is shared;
        // otherwise the thumbnail is passed by URL.
        if (string.IsNullOrEmpty(share_thumb)) {
            Copy2SDpath();
            shareImagePath = Application.persistentDataPath + "/share.png";
            content.SetImagePath(shareImagePath);
        } else {
            content.SetImageUrl(share_thumb);
        }

        content.SetSite("儿童创客");
        content.SetSiteUrl(share_url);
        content.SetShareType(ContentType.Webpage);
        // A null first argument passes no platform list to the share menu, with 100, 100 as its
        // screen position.
        ssdk.ShowPlatformList(null, content, 100, 100);
    }

    private void Copy2SDpath() {
        shareImagePath = Application.persistentDataPath + "/share.png";
        // The PNG is written only if the file is missing, so a copy already on disk is reused as
        // it is.
        if (!File.Exists(shareImagePath)) {
            Texture2D textureLogo = Resources.Load("share") as Texture2D;
            if (textureLogo != null) {
                // The bytes are encoded before Compress and Apply, so the file holds the PNG of
                // the texture as it loaded.
                byte[] textureBytes = textureLogo.EncodeToPNG();
                if (textureBytes != null) {
                    textureLogo.Compress(true);
                    textureLogo.Apply();
                    File.WriteAllBytes(shareImagePath, textureBytes);
                }
            }
        }
    }

    private void SetShareConfig(string title, string content, string thumb) {
        // Needs a loaded view; the link shared is the page currently shown, or the URL first
        // loaded when no current URL is reported.
        share_url = string.IsNullOrEmpty(webView.currentUrl) ? webView.url : webView.currentUrl;
        share_title = title;
        share_content = content;
        share_thumb = thumb;
    }
}
