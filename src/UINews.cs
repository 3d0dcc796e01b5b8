/*
 * Shows a news item in one of two ways: filled native fields (picture, title, body, date) through
 * SetInfo, or an embedded web page through DoView, which creates or reuses a UniWebView sized
 * under the top bar. Every way out goes through OnUIHide: the close button, the web view asking to
 * close, a "back" message from the page, or a right swipe. OnUIHide destroys the web view,
 * restores the frame rate, hides this window and opens returnWindowID. That makes
 * SetReturnWindowId meaningful only if it is called before the window closes. The webView, isShow,
 * isNeedResume and isShowKeyboard fields carry web-view state between the load, pause/resume and
 * keyboard callbacks.
 */
using PriveRia;
using UnityEngine;
using UnityEngine.UI;

public class UINews : UIBaseWindow
{
    UniWebView webView;                     // 当前UniWebView对应的脚本
    bool isNeedResume = false;              // 恢复时是否需要重新显示视图
    bool isShow = false;                    // 标记当前是否正处在显示WebView的状态
    bool isShowMainMenuTab = true;          // 关闭咨询后，是否需要显示主菜单底部tab （挑战赛打开咨询时，不显示）

    public RawImage pic;
    public Text title;
    public Text content;
    public Text dateTime;
    Vector2 contentSize;
    public GameObject scrollView;
    public GameObject contents;
    public Scrollbar ScroVertical;
    public Text TopMainTitle;

    ScrollRect newScrollView;

    private WindowID returnWindowID = WindowID.WindowID_Home;

    int WorkId = 0;
    bool saveFile = false;
    Image loadingImage;

	[HideInInspector]
	public GlobalControl glb_Control;
    void Awake()
    {
        // The editor-set size of the body text is kept so Dynamic can change only the height and
        // keep this original width.
        contentSize = content.gameObject.GetComponent<RectTransform>().sizeDelta;
        this.BtnOnClick("UINews_MsgBtn", OnClick);
        WorkId = 0;

        loadingImage = GameUtility.FindDeepChild<Image>(this.gameObject, "UINews_Image");
    }

    void OnClick(GameObject go)
    {
        if (go.name == "UINews_MsgBtn")
        {
            OnUIHide();
        }
    }

    public void SetImg(string thumb)
    {
        // The texture arrives later through the RectTexture callback, so pic still holds its
        // previous texture when this method returns.
        StartCoroutine(HTTPClient.GetInstance().LoadTexture(thumb, RectTexture));
        Debug.Log(pic.texture.name);
    }

    public void RectTexture(Texture2D tex)
    {
        // A failed load passes null, and the picture then keeps whatever texture it already had.
        if (tex != null)
        {
            this.pic.texture = tex;
        }
    }

    void Dynamic(string intro)
    {
        // The body height treats the text as rows of 23 characters, each 43 units tall, with a
        // partial row rounded up; for example, 50 characters give 2 full rows plus 4 left over, so
        // the height is 3 × 43 = 129.
        int fullLines = intro.Length / 23;
        int lastLineLength = intro.Length % 23;
        if (lastLineLength == 0)
        {
            content.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(contentSize.x, fullLines * 43 + 0);
        }
        else
        {
            content.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(contentSize.x, (fullLines + 1) * 43 + 0);
        }
        newScrollView = scrollView.GetComponent<ScrollRect>();

        float sizeH = 0;
        // GetComponentsInChildren includes the contents object itself, so its own height is part
        // of the sum as well as every nested child's.
        RectTransform[] childs = contents.transform.GetComponentsInChildren<RectTransform>();
        foreach (RectTransform rect in childs)
        {
            sizeH = sizeH + rect.rect.height;
            Debug.Log(sizeH);
        }
        //最小高度 当前层height
        sizeH = sizeH - 4800;
        Debug.Log(sizeH);
        // The fixed 4800 is subtracted from the summed heights, and vertical scrolling is turned
        // on only when more than 1450 remains; a sum of 6000 leaves 1200 and locks scrolling.
        if (sizeH <= 1450)
        {
            newScrollView.vertical = false;
        }
        else
        {
            newScrollView.vertical = true;
        }
            
    }

    public void SetInfo(string img, string tit, string intro, string datetime)
    {
        SetImg(img);
        this.title.text = tit;
        this.content.text = intro;
        this.dateTime.text = datetime;
        Dynamic(intro);
    }

    public override void OnUIShow()
    {
        // Sets the inherited CanInvokeUpdateCheck flag to false while this window is shown, and
        // lowers the frame rate to 10 while it is open.
        CanInvokeUpdateCheck = false;

        // The loading image stays visible until OnLoadComplete hides it, whether the load
        // succeeded or not.
        this.loadingImage.gameObject.SetActive(true);
        Application.targetFrameRate = 10;
    }

    public override void OnUIHide()
    {

        // 如果此时webView存在，直接关闭掉，释放资源
        if (webView != null)
        {
            // The web view is torn down first so it does not stay on screen above whichever window
            // is shown next.
            CloseWeb();
        }
        // Undoes the lower frame rate set in OnUIShow.
        Application.targetFrameRate = 30;
        UIManager uiManager = UIManager.GetInstance();
        uiManager.HideWindow(WindowID.WindowID_UINews);
        // The detailed-course screen is reached through the loading window in landscape
        // orientation; every other return target is shown directly.
        if (returnWindowID == WindowID.WindowID_UIDetailedCourse)
        {
            UILoading uiLoading = (UILoading)(UIManager.GetInstance().ShowWindow(WindowID.WindowID_UILoading));
            uiLoading.ShowLoading(WindowID.WindowID_UIDetailedCourse, 0.8f, ScreenOrientation.LandscapeLeft, false, null);
        }
        else
        {
            uiManager.ShowWindow(returnWindowID);
            // The main-menu tab is added back unless the return target is ARCreat or DoView was
            // called with isShowMainMenu false.
            if (returnWindowID != WindowID.WindowID_ARCreat && isShowMainMenuTab)
            {
                uiManager.ShowWindow(WindowID.WindowID_UIMainMenu);
            }
        }
        uiManager = null;
    }

    private void Update()
    {
        // Android only: while the page has been told the keyboard is up, the visible-frame gap is
        // polled every frame.
        if (isShowKeyboard && webView && Application.platform == RuntimePlatform.Android)
        {
            float height = AndroidGetKeyboardHeight();
            // Once the gap falls to 80 or less, the page gets -1 and the flag is cleared, so the
            // notice is sent only once per keyboard.
            if (height <= 80)
            {
                webView.EvaluatingJavaScript("changeInputToView(-1)");
                isShowKeyboard = false;
            }
        }
    }

    /// <summary>
    /// Set when the page reports a shown keyboard; cleared by a hide report or by the polling in
    /// Update.
    /// </summary>
    protected bool isShowKeyboard = false;

    /// <summary>
    /// 显示webview时，显示的标题和菜单
    /// </summary>
    /// <param name="url"></param>
    /// <param name="mainTitle"></param>
    public void DoView(string url, string mainTitle = "创客新闻", bool isShowMainMenu = true)
    {
        // Stored for OnUIHide, which uses it to decide whether the main-menu tab returns.
        isShowMainMenuTab = isShowMainMenu;
        TopMainTitle.text = mainTitle;
        // A URL of zero or one character only sets the title, and no web page is loaded.
        if (url.Length > 1)
            ShowWeb(url);
    }

    public void SetReturnWindowId(WindowID returnWin)
    {
        this.returnWindowID = returnWin;
    }

    /// <summary>
    /// 显示webview网页内容
    /// </summary>
	private void ShowWeb(string url)
	{
        GameObject webviewObject = GameUtility.FindDeepChild(this.gameObject, "UINews_Webview").gameObject;

        RectTransform rect = webviewObject.GetComponent<RectTransform>();
        int topHeight = GameUtility.GetNavTopHeight();
        // The web view's rectangle is fitted below the top navigation height before its insets are
        // read.
        UniWebViewHelper.AdjustWebViewRectSizeAndPos(rect, topHeight, 0);

        webView = webviewObject.GetComponent<UniWebView>();
        // Handlers, insets and the URL scheme are set up only when the component is first added,
        // so reusing an existing component does not subscribe the handlers twice.
        if (webView == null)
        {
            webView = webviewObject.AddComponent<UniWebView>();
            // 监听加载完成
            webView.OnLoadComplete += OnLoadComplete;
            // 监听按键
            webView.OnReceivedKeyCode += OnReceivedKeyCode;
            // 监听WebViewShouldClose，当web视图销毁时，响应
            webView.OnWebViewShouldClose += OnWebViewShouldClose;
            // 监听消息，触发按钮事件响应
            webView.OnReceivedMessage += OnReceivedMessage;
            // 设置margins
            webView.insets = UniWebViewHelper.GetUniWebViewInsets(rect);
            webView.SetShowSpinnerWhenLoading(false);
            // With this scheme registered, links that use it from the page reach OnReceivedMessage
            // as messages.
            webView.AddUrlScheme("childmakersview");
        }

        webView.Load(url);
        // 根据设置的rect的大小，显示web视图
        webView.Show();

        isShow = true;
	}

    /// <summary>
    /// 手动关闭webview网页内容
    /// </summary>
	private void CloseWeb()
	{
        webView.Hide();
        // Destroy takes effect at the end of the frame, so the cache and cookie calls after it
        // still reach the component.
        Destroy(webView);
        webView.CleanCache();
        webView.CleanCookie();
        webView = null;
        isShow = false;
	}

    /// <summary>
    /// 基于当前APP切换到后台或恢复时调用\n
    /// iOS除了锁屏，回home键，调出通知中心时也会触发\n
    /// Android中，如果手机屏幕没有锁定，从应用中返回则不会触发，需要手动判断是否将视图隐藏
    /// </summary>
    /// <param name="pauseStatus"></param>
    void OnApplicationPause(bool pauseStatus)
    {
        // A visible web view is hidden when the app pauses, and isNeedResume records that it must
        // be shown again on resume.
        if (pauseStatus)
        {
            if (isShow)
            {
                webView.Hide(false);
                isNeedResume = true;
            }
        }
        else
        {
            if (isNeedResume)
            {
                webView.Show(false);
            }
            // The flag is cleared on every resume so that a second resume cannot show the view
            // again.
            isNeedResume = false;
        }
    }

    /// <summary>
    /// 监听网页加载完成情况
    /// </summary>
    /// <param name="webView"></param>
    /// <param name="success"></param>
    /// <param name="errorMessage"></param>
    void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        // The loading image is hidden on both success and failure.
        this.loadingImage.gameObject.SetActive(false);
        if (success)
        {
            // Calls uniWebViewInit() in the loaded page once loading succeeds.
            webView.EvaluatingJavaScript("uniWebViewInit()");
            Debug.Log("webView LoadComplete");
        }
        else
        {
            // On failure the view is hidden and a network-error toast is shown, while the window
            // itself stays open.
            webView.Hide(true);
            Assets.Scripts.UIModule.Toast toast = Assets.Scripts.UIModule.Toast.GetInstance("网络连接错误，请检查网络");
            toast.DisplayUnityToast("Canvas", 3f, string.Empty, -280f);
            Debug.LogError("Something wrong in web view loading: " + errorMessage);
        }
    }
    
    /// <summary>
    /// 监听关闭web视图事件\n
    /// 这个事件用于响应UI界面中的关闭按钮 或 左滑事件
    /// </summary>
    /// <param name="webView"></param>
    /// <returns></returns>
    bool OnWebViewShouldClose(UniWebView webView)
    {
        Debug.Log("##############################OnWebViewShouldClose");
        OnUIHide();
        // Returning true lets the web view close; OnUIHide has already destroyed it and switched
        // windows.
        return true;
    }

    /// <summary>
    /// 监听物理按键
    /// </summary>
    /// <param name="webView"></param>
    /// <param name="keyCode"></param>
    void OnReceivedKeyCode(UniWebView webView, int keyCode)
    {
        Debug.Log("OnReceivedKeyCode:" + keyCode);
        // The back key is only logged here and does not close anything.
        if (keyCode == (int)AndroidKeyCode.KEYCODE_BACK)
        {
            Debug.Log("OnReceivedKeyCode________________Close");
        }
    }

    /// <summary>
    /// 监听webview框架内加载的网页上的js代码向客户端发送消息
    /// </summary>
    /// <param name="webView"></param>
    /// <param name="message"></param>
    void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
    {
        if (message.path == "back")
        {
            OnUIHide();
        }
        else if (message.path == "moveInputToView")
        {
            int bottom = 0;
            // A missing or non-numeric "height" leaves bottom at 0.
            int.TryParse(message.args["height"], out bottom);

            int state = 0;
            // Only the Android platform reacts; on other platforms the message is parsed and then
            // ignored.
            if (int.TryParse(message.args["type"], out state) && Application.platform == RuntimePlatform.Android)
            {
                // state:0 隐藏键盘   1 显示键盘
                if (state == 1)
                {
                    // The keyboard height is scaled by the page's height over the screen height
                    // using integer arithmetic; a keyboard of 800, a page value of 1000 and a
                    // screen of 2000 give 400.
                    float height = AndroidGetKeyboardHeight() * bottom / Screen.height;
                    webView.EvaluatingJavaScript("changeInputToView(" + height + ")");
                    isShowKeyboard = true;
                }
                else if (state == 0)
                {
                    isShowKeyboard = false;
                }
            }
        }
    }


    /// <summary>
    /// Measures the keyboard as the screen height minus the height of the visible display frame; a
    /// screen of 2000 with a visible frame of 1200 gives 800.
    /// </summary>
    int AndroidGetKeyboardHeight()
    {
        using (AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject>("currentActivity"))
            using (AndroidJavaObject player = activity.Get<AndroidJavaObject>("mUnityPlayer"))
            using (AndroidJavaObject view = player.Call<AndroidJavaObject>("getView"))
            using (AndroidJavaObject rect = new AndroidJavaObject("android.graphics.Rect"))
            {
                view.Call("getWindowVisibleDisplayFrame", rect);
                return Screen.height - rect.Call<int>("height");
            }
        }
    }

    float IOSGetKeyboardHeight()
    {
        return TouchScreenKeyboard.area.height;
    }
    private void OnSwipe(SwipeGesture gesture)
    {
        Debug.Log("SwipeGesture gesture detected at " + gesture.Position + ". It was sent by " + gesture.Recognizer.name);
        Vector2 move = gesture.Move;
        float velocity = gesture.Velocity;
        FingerGestures.SwipeDirection direction = gesture.Direction;
        Debug.Log("OnSwipe,move=" + move.ToString() + ",velocity=" + velocity + ",direction=" + direction.ToString());
        // Only a rightward swipe closes the window; every other direction is logged and ignored.
        if (direction == FingerGestures.SwipeDirection.Right)
        {
            OnUIHide();
        }
    }
}
