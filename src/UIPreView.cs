/*
 * Shows one artwork's web page in a UniWebView over the window that opened it. DoView records the
 * work, the window to return to and whether to bring back the main menu, then builds the page URL
 * and loads it. OnUIHide is reached from the back button, the page's "back" message or the web
 * view's close request. It destroys the web view, restores 30 fps and reopens the return window.
 * Report hides the web view and passes the id and name to UIArtworkReport. The page can change the
 * title through a message.
 */
using UnityEngine;
using UnityEngine.UI;
using PriveRia;
using Assets.Scripts.Game.UI;

// 作品详情（WindowID_UIPreView）：在 UniWebView 里打开作品页，可以举报作品，返回打开它的窗体
public class UIPreView : UIBaseWindow
{
    // 作品页的 web 视图，举报窗体关闭时用它重新显示
    public UniWebView webView;

    private GameObject webViewObject;
    private GameObject loadingSpinner;
    private Text topMainTitle;

    private int workId;
    private string workName = string.Empty;
    /// <summary>
    /// Home is the return target if DoView was never called.
    /// </summary>
    private WindowID returnWindowID = WindowID.WindowID_Home;
    // 返回的是主菜单的根窗体时，同时显示主菜单
    private bool isShowMainMenuTab;

    void Awake()
    {
        webViewObject = GameUtility.FindDeepChild(gameObject, "UIPreView_Webview").gameObject;
        loadingSpinner = GameUtility.FindDeepChild(gameObject, "UIPreView_Loading").gameObject;
        topMainTitle = GameUtility.FindDeepChild<Text>(gameObject, "UIPreView_Title");
        BtnOnClick("UIPreView_BackBtn", OnClick);
        BtnOnClick("UIPreView_ReportBtn", OnClick);
    }

    private void OnClick(GameObject go)
    {
        // Both buttons share this handler and are told apart by GameObject name.
        if (go.name == "UIPreView_BackBtn")
        {
            OnUIHide();
        }
        else if (go.name == "UIPreView_ReportBtn")
        {
            ShowReport();
        }
    }

    public override void OnUIShow()
    {
        // This class never sets the flag back to true.
        CanInvokeUpdateCheck = false;
        // The frame rate drops while the page is shown, and OnUIHide sets it back to 30.
        Application.targetFrameRate = 10;
    }

    /// <summary>
    /// 打开作品页
    /// </summary>
    /// <param name="id">作品 ID</param>
    /// <param name="returnWindow">返回时显示的窗体</param>
    /// <param name="isShowMainMenu">返回时是否显示主菜单（返回到主菜单的根窗体时为 true）</param>
    /// <param name="name">作品名称，显示在标题栏并随举报提交；为空时由作品页通过 setwindowtitle 告知</param>
    public void DoView(int id, WindowID returnWindow, bool isShowMainMenu = false, string name = "")
    {
        workId = id;
        returnWindowID = returnWindow;
        isShowMainMenuTab = isShowMainMenu;
        // A null name is treated as empty, so the title falls back to "作品详情".
        workName = name ?? string.Empty;
        topMainTitle.text = string.IsNullOrEmpty(workName) ? "作品详情" : workName;
        // 作品页盖住原来的页面（它留着，返回时原样可见）；主菜单收起
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu);

        string infantId = ConfigManager.GetInstance().obj.InfantId;
        // The kid name is URL-escaped before going into the URL, while the infant id is used as
        // is.
        string kidName = WWW.EscapeURL(ConfigManager.GetInstance().obj.KidName);
        // The ArtworkUrl format gets the work id, infant id and escaped kid name as arguments 0, 1
        // and 2.
        ShowWeb(string.Format(HTTPClient.GetInstance().ArtworkUrl, workId, infantId, kidName));
    }

    public override void OnUIHide()
    {
        // webView is null if it was already closed, for example when OnUIHide runs twice.
        if (webView != null)
        {
            CloseWeb();
        }
        Application.targetFrameRate = 30;
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIPreView);
        UIManager.GetInstance().ShowWindow(returnWindowID);
        if (isShowMainMenuTab)
        {
            // The menu is shown after the return window so that it sits on top again.
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMainMenu);
        }
    }

    // 举报：先收起 web 视图，举报窗体关闭时会重新显示 web 视图
    private void ShowReport()
    {
        if (webView != null)
        {
            webView.Hide();
        }
        UIArtworkReport report = (UIArtworkReport)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIArtworkReport);
        // The report window gets the current name, which may have come from the page's
        // setwindowtitle message.
        report.artworkId = workId;
        report.artworkName = workName;
    }

    #region web 视图
    private void ShowWeb(string url)
    {
        RectTransform rect = webViewObject.GetComponent<RectTransform>();
        UniWebViewHelper.AdjustWebViewRectSizeAndPos(rect, GameUtility.GetNavTopHeight(), 0);

        // The component is created once and reused by later DoView calls until CloseWeb destroys
        // it. Events are subscribed only here, so handlers don't stack.
        if (webView == null)
        {
            webView = webViewObject.AddComponent<UniWebView>();
            webView.OnLoadComplete += OnLoadComplete;
            webView.OnWebViewShouldClose += OnWebViewShouldClose;
            webView.OnReceivedMessage += OnReceivedMessage;
            webView.insets = UniWebViewHelper.GetUniWebViewInsets(rect);
            webView.SetShowSpinnerWhenLoading(false);
            // Links with this scheme come back as messages to OnReceivedMessage instead of being
            // navigated.
            webView.AddUrlScheme("childmakersview");
            // 右滑关闭
            if (webViewObject.GetComponent<UniWebViewFingerGesture>() == null)
            {
                webViewObject.AddComponent<UniWebViewFingerGesture>();
            }
        }
        // The spinner stays on until OnLoadComplete, whether the load succeeds or fails.
        loadingSpinner.SetActive(true);
        webView.Load(url);
        webView.Show();
    }

    private void CloseWeb()
    {
        webView.Hide();
        // Unity's Destroy takes effect later in the frame, so the cache and cookie clearing below
        // still run on this component.
        Destroy(webView);
        webView.CleanCache();
        webView.CleanCookie();
        // Cleared so that the next ShowWeb builds a fresh view and OnUIHide skips closing it.
        webView = null;
    }

    void OnLoadComplete(UniWebView view, bool success, string errorMessage)
    {
        loadingSpinner.SetActive(false);
        if (success)
        {
            // After a successful load, this calls the page's uniWebViewInit function.
            view.EvaluatingJavaScript("uniWebViewInit()");
        }
        else
        {
            // On failure, the view is hidden, the user sees a network toast and the error is
            // logged.
            view.Hide(true);
            Assets.Scripts.UIModule.Toast.GetInstance("网络连接错误，请检查网络").DisplayUnityToast("Canvas", 1.5f, string.Empty, -280f);
            Debug.LogError("Something wrong in web view loading: " + errorMessage);
        }
    }

    bool OnWebViewShouldClose(UniWebView view)
    {
        OnUIHide();
        // Returning true lets the close proceed after the window has already been hidden.
        return true;
    }

    // 作品页发来的消息：back 返回；setwindowtitle?title= 作品名称
    void OnReceivedMessage(UniWebView view, UniWebViewMessage message)
    {
        if (message.path == "back")
        {
            OnUIHide();
        }
        else if (message.path == "setwindowtitle")
        {
            // The page's title also becomes the work name that is sent with a report.
            workName = GameUtility.GetOrDefault(message.args, "title");
            topMainTitle.text = workName;
        }
    }
    #endregion
}
