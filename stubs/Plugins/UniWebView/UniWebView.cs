// Stand-in for UniWebView: UniWebView 2's web view component. Load fetches the page over HTTP with WWW (so
// the player loop waits for it) and raises OnLoadComplete; while shown, the page is a child object
// "UniWebView_Page" whose Text holds the page's title and URL (or the load error), which is how the screen
// as text shows it. There is no JavaScript engine: scripts are logged in PlayerLoop.NativeCalls. Messages
// from the page come from the player through ReceivePageMessage. Nothing raises OnReceivedKeyCode or
// OnWebViewShouldClose (the phone's back key and close gesture reach the native view, not the app).
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

[AddedAtRuntime]
public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);

    public delegate void ReceivedKeyCodeDelegate(UniWebView webView, int keyCode);

    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);

    public event LoadCompleteDelegate OnLoadComplete;

#pragma warning disable 0067
    public event ReceivedKeyCodeDelegate OnReceivedKeyCode;

    public event WebViewShouldCloseDelegate OnWebViewShouldClose;
#pragma warning restore 0067

    public event ReceivedMessageDelegate OnReceivedMessage;

    // The web views shown now, which the page's messages go to.
    static readonly List<UniWebView> shownViews = new List<UniWebView>();

    public string url;

    readonly List<string> schemes = new List<string> { "uniwebview" };
    WWW loading;
    string loadingUrl;
    string pageText = string.Empty;
    bool shown;
    GameObject page;

    public UniWebViewEdgeInsets insets { get; set; } = new UniWebViewEdgeInsets(0, 0, 0, 0);

    // The URL of the page loaded last ("" before one has loaded).
    public string currentUrl { get; private set; } = string.Empty;

    public void Load(string aUrl)
    {
        url = aUrl;
        if (loading != null)
        {
            loading.Dispose();
        }
        loadingUrl = string.IsNullOrEmpty(aUrl) ? "about:blank" : aUrl.Trim();
        loading = new WWW(loadingUrl);
        SetPageText("Loading " + loadingUrl);
    }

    // The load finishes in the web view's own Update, once WWW has its answer.
    void Update()
    {
        if (loading == null || !loading.isDone)
        {
            return;
        }
        WWW done = loading;
        loading = null;
        string error = done.error;
        if (error == null)
        {
            currentUrl = loadingUrl;
            string title = Title(done.text);
            SetPageText(string.IsNullOrEmpty(title) ? loadingUrl : title + " (" + loadingUrl + ")");
        }
        else
        {
            SetPageText("Error: " + error + " (" + loadingUrl + ")");
        }
        if (OnLoadComplete != null)
        {
            OnLoadComplete(this, error == null, error);
        }
    }

    // No transition is drawn: the view shows (or hides) at once and finishAction is called then.
    public void Show(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
    {
        shown = true;
        if (!shownViews.Contains(this))
        {
            shownViews.Add(this);
        }
        if (page == null)
        {
            page = new GameObject("UniWebView_Page");
            page.transform.SetParent(transform);
            page.AddComponent<Text>();
        }
        page.SetActive(true);
        SetPageText(pageText);
        if (finishAction != null)
        {
            finishAction();
        }
    }

    public void Hide(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
    {
        shown = false;
        shownViews.Remove(this);
        if (page != null)
        {
            page.SetActive(false);
        }
        if (finishAction != null)
        {
            finishAction();
        }
    }

    public void AddUrlScheme(string scheme)
    {
        if (!schemes.Contains(scheme))
        {
            schemes.Add(scheme);
        }
    }

    // The native view's cache and cookies: nothing is kept here.
    public void CleanCache()
    {
    }

    public void CleanCookie(string key = null)
    {
    }

    public void EvaluatingJavaScript(string javaScript)
    {
        PlayerLoop.NativeCalls.Add("js: " + javaScript);
    }

    public void SetShowSpinnerWhenLoading(bool show)
    {
    }

    // A message from the open page (the player's `page URL`): it goes to every shown web view that listens
    // to the URL's scheme; true when one took it.
    public static bool ReceivePageMessage(string url)
    {
        UniWebViewMessage message = new UniWebViewMessage(url ?? string.Empty);
        bool taken = false;
        foreach (UniWebView view in shownViews.ToArray())
        {
            if (view == null || !view.shown || !view.gameObject.activeInHierarchy
                || !view.schemes.Exists(s => string.Equals(s, message.scheme, StringComparison.OrdinalIgnoreCase)))
            {
                continue;
            }
            taken = true;
            if (view.OnReceivedMessage == null)
            {
                continue;
            }
            try
            {
                view.OnReceivedMessage(view, message);
            }
            catch (Exception e)
            {
                Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
            }
        }
        return taken;
    }

    void OnDestroy()
    {
        shownViews.Remove(this);
        if (loading != null)
        {
            loading.Dispose();
        }
        if (page != null)
        {
            Destroy(page);
        }
    }

    void SetPageText(string text)
    {
        pageText = text;
        if (page != null)
        {
            page.GetComponent<Text>().text = text;
        }
    }

    static string Title(string html)
    {
        Match m = Regex.Match(html, "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        return m.Success ? Regex.Replace(WebUtility.HtmlDecode(m.Groups[1].Value), "\\s+", " ").Trim() : string.Empty;
    }
}
