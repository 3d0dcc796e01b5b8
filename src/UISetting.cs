/*
 * Drives the settings screen. Awake wires each named button to the single OnClick dispatcher,
 * finds the new-version badge, the cache-size label and the parental-control toggle, and reads the
 * cache size from the Android activity. Start then copies the toggle and badge state from the
 * ConfigManager config object, and only after that attaches the toggle listener. OnClick routes by
 * the clicked object's name: most buttons show another window and hide this one, while clearing
 * the cache, logging out and checking for updates go through confirmation boxes or asynchronous
 * callbacks.
 */
using UnityEngine;
using PriveRia;
using UnityEngine.UI;
using LitJson;
using Assets.Scripts.UIModule;
using UnityEngine.Events;
using Assets.Scripts.DataDefine.CloudResource;

public class UISetting : UIBaseWindow
{
    /// <summary>
    /// Label filled by GetCacheSize with one decimal and an M suffix, for example 12.3M.
    /// </summary>
    public Text CachaNumber;
    /// <summary>
    /// Toggle found under the parental-control object in Awake; its state mirrors the isControl
    /// flag in the ConfigManager config object.
    /// </summary>
    Toggle ParentControlToggle;
    public GameObject newVisionImage;
    public UISetting()
    {
    }

    void Awake()
    {
        this.CanInvokeUpdateCheck = false;
        // OnClick compares go.name against these same strings, so each name here must match the
        // child object's name exactly.
        BtnOnClick("UISetting_ChangePassword", OnClick);
        BtnOnClick("UISetting_ChangeKinderGarden", OnClick);
        BtnOnClick("UISetting_ClearCache", OnClick);
        BtnOnClick("UISetting_LogOut", OnClick);
        BtnOnClick("UISetting_BackBtn", OnClick);
        BtnOnClick("UISetting_Help", OnClick);
        BtnOnClick("UISetting_AboutUs", OnClick);
        BtnOnClick("UISetting_update", OnClick);
        BtnOnClick("UISetting_Account_Pact", OnClick);
        // FindDeepChild searches below this window by name; only the GameObject is kept, so Start
        // can show or hide the badge.
        newVisionImage = GameUtility.FindDeepChild<Image>(this.gameObject, "NewVision").gameObject;
        CachaNumber = GameUtility.FindDeepChild<Text>(this.gameObject, "CacheNumber");
        GameObject ParentControlObj = GameUtility.FindDeepChild(gameObject, "UISetting_ParentControl").gameObject;
        ParentControlToggle = ParentControlObj.GetComponent<Toggle>();
        // The parental-control row is hidden right away, but its toggle is still synced and
        // listened to in Start.
        if (ParentControlObj)
        {
            ParentControlObj.SetActive(false);
        }
        // The size is read once on wake; DelAll reads it again after clearing.
        GetCacheSize();
    }
    /// <summary>
    /// Every change writes the new state into the config object and saves it straight away.
    /// </summary>
    void OnParentControlValueChange(bool check)
    {
        ConfigManager.GetInstance().obj.isControl = check;
        ConfigManager.GetInstance().Save();
    }
    void Start()
    {
        // The stored value is assigned before the listener is added, so loading it does not call
        // OnParentControlValueChange and trigger a save.
        ParentControlToggle.isOn = ConfigManager.GetInstance().obj.isControl;
        ParentControlToggle.onValueChanged.AddListener(OnParentControlValueChange);
        // The badge follows the config flag, so it is visible only when a newer version has been
        // recorded.
        if (ConfigManager.GetInstance().obj.IsHasNewVersion)
        {
            newVisionImage.SetActive(true);
        }
        else
        {
            newVisionImage.SetActive(false);
        }
    }

    void Update()
    {
    }
    /// <summary>
    /// Navigation branches show the target window before hiding this one.
    /// </summary>
    void OnClick(GameObject go)
    {
        if (go.name == "UISetting_ChangePassword")
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Changesec);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UISetting);
        }
        else if (go.name == "UISetting_ChangeKinderGarden")
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Bind);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UISetting);
        }
        else if (go.name == "UISetting_ClearCache")
        {
            // The prompt asks for confirmation before clearing all cached images, voice and AR
            // resources. The first button cancels and the second confirms.
            string msg = "确定清除所有缓存？（包括图片，语音，以及AR资源）";
            UIManager.GetInstance().ShowMessageBox(msg, "取消", delegate (GameObject name1) {
                UIManager.GetInstance().CloseMessageBox(null);
            },
            "确定", delegate (GameObject name2) {
                // The confirmation box is closed before DelAll runs, so the completion message
                // replaces it rather than stacking on top of it.
                UIManager.GetInstance().CloseMessageBox(null); ;
                DelAll();
                UIManager.GetInstance().ShowMessageBox("清理缓存完毕！");
            });
            
        }
        else if (go.name == "UISetting_LogOut")
        {
            UIManager.GetInstance().ShowMessageBox("您确定退出账号吗?", "取消", delegate (GameObject name1) {
                UIManager.GetInstance().CloseMessageBox(null);
            },
             "确定", delegate (GameObject name1) {
                 // If a push-binding object is present and reports a bound device,
                 // BindingDevice(1) is called before leaving the account.
                 JPushBehaviour jpb = null;
                 GameObject jpbObj = GameObject.Find("JPushBinding");
                 if (jpbObj)
                 {
                     jpb = jpbObj.GetComponent<JPushBehaviour>();
                     if (jpb.isBindingDevice)
                     {
                         //注销设备
                         jpb.BindingDevice(1);
                     }
                 }
                 UIManager.GetInstance().CloseMessageBox(null);
                 UIManager.GetInstance().HideWindow(WindowID.WindowID_UISetting);
                 // Logout goes to the login window through the loading window rather than opening
                 // the login window directly.
                 UILoading script = (UILoading)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UILoading);
                 script.ShowLoading(WindowID.WindowID_Login, 0.5f, ScreenOrientation.Portrait, false);
             });
            
        }
        else if (go.name == "UISetting_BackBtn")
        {
            // Back sets the global menu index to 3, then OnUIHide closes this screen and shows the
            // side menu.
            GlbUIControl.CurrentMenuIndex = 3;
            OnUIHide();
        }
        else if (go.name == "UISetting_Help")
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIHelp);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UISetting);
        }
        else if (go.name == "UISetting_AboutUs")
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIAboutUS);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UISetting);
        }
        else if (go.name == "UISetting_update")
        {
            checkUpdate();
        }
        else if(go.name == "UISetting_Account_Pact")
        {
            // The result of ShowWindow is checked before use. The web view is told to return to
            // this window, and this window is hidden only when the web view exists.
            UIShowWebView script = (UIShowWebView)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIShowWebView);
            if (script)
            {
                script.DoView("http://www.app-site.example/Privacy", "用户注册及使用APP隐私协议", ScreenOrientation.Portrait, false,true);
                script.SetReturnWindowId(WindowID.WindowID_UISetting);
                UIManager.GetInstance().HideWindow(WindowID.WindowID_UISetting);
            }
        }
    }
    /// <summary>
    /// Any open message box is closed first, found by the clone name Unity gives an instantiated
    /// prefab. Then ConfigManager is asked for version info, and the reply is handled in the
    /// callback.
    /// </summary>
    private void checkUpdate()
    {
        if (GameObject.Find("UIMessageBox(Clone)"))
            UIManager.GetInstance().HideWindow(WindowID.WindowID_MessageBox);
        ConfigManager.GetInstance().GetNewVersionInfo(this, (CurrentVersionInfo versionInfo) =>
         {
             //发现新版本自动提示更新
             if (versionInfo.Upgrade)
             {
                     // The update button hides the dialog and opens the download URL from the
                     // reply; the second callback only hides the dialog.
                     UIManager.GetInstance().ShowVersionUpgrade("发现新版本", versionInfo.UpgradeMsgs, "立即更新", delegate () {
                         UIManager.GetInstance().HideWindow(WindowID.WindowID_UIVersionUpgrade);
                         Application.OpenURL(versionInfo.DownloadUrl);
                     },true, delegate () {
                         UIManager.GetInstance().HideWindow(WindowID.WindowID_UIVersionUpgrade);
                     });
                 
             }
             else
             {
                 // When no upgrade is reported, a 3-second toast on the Canvas says the app is
                 // already up to date.
                 Toast _toast = Toast.GetInstance("已经是最新版本");
                 _toast.DisplayUnityToast("Canvas", 3f, "", -400.0f);
             }
         });
    }
    /// <summary>
    /// Calls ClearCache on the current Android activity through the Unity player class, then
    /// re-reads the size so the label changes. The deletion itself happens on the Android side.
    /// </summary>
    void DelAll()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            if (jo != null)
                jo.Call("ClearCache");
        }
        GetCacheSize();
    }
    /// <summary>
    /// Gets a float from the activity's GetCacheSize and formats it with the "#0.0" pattern plus M:
    /// 3.456 becomes 3.5M, and 0.04 becomes 0.0M. The label is left unchanged when no activity is
    /// returned.
    /// </summary>
    void GetCacheSize()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            if (jo != null)
                CachaNumber.text = jo.Call<float>("GetCacheSize").ToString("#0.0") + "M";
        }
    }
    /// <summary>
    /// Shared by the Back button and a right swipe. It closes any leftover message box, hides this
    /// window and shows the side menu.
    /// </summary>
    public override void OnUIHide()
    {
        if (GameObject.Find("UIMessageBox(Clone)"))
            UIManager.GetInstance().HideWindow(WindowID.WindowID_MessageBox);
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UISetting);
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_UISideLine);
    }

    /// <summary>
    /// Logs the swipe's move, velocity and direction. Only a rightward swipe closes the window.
    /// </summary>
    void OnSwipe(SwipeGesture gesture)
    {
        Vector2 move = gesture.Move;
        float velocity = gesture.Velocity;
        FingerGestures.SwipeDirection direction = gesture.Direction;

        Debug.Log("OnSwipe,move=" + move.ToString() + ",velocity=" + velocity + ",direction=" + direction.ToString());

        if (direction == FingerGestures.SwipeDirection.Right)
        {
            OnUIHide();
        }
    }

    public override void OnUIShow()
    {
    }

}
