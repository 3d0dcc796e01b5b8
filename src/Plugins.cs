/*
 * Bootstraps the app and serves as a bridge for string callbacks. Awake loads the configuration
 * and then shows the welcome windows through EnterGame. Update runs a periodic Android update
 * check while on a local-area network and handles the Escape, Home and Menu keys. Update and
 * AndroidUpdateCheck coordinate the update schedule through InvokeRepeating and share
 * UpdateStatus, IsUpdateCanceled, updatecheckingInterval and the failure count. The remaining
 * string-argument methods pass results into windows obtained from UIManager, and several of them
 * are empty.
 */
using UnityEngine;
using System;
using SimpleJSON;
using DG.Tweening;
using Assets.Scripts.UIModule;
using PriveRia;
using LitJson;
using TCPNetWork;


public class Plugins : MonoBehaviour
{
    #region 安卓升级
    /// <summary>
    /// 重试次数
    /// </summary>
    private int updatecheckingfailcount = 0;

    /// <summary>
    /// All intervals are in seconds, as InvokeRepeating expects, so the first check repeats every
    /// 600 s (10 minutes).
    /// </summary>
    private const long android_update_checking_init_interval = 10 * 60;
    /// <summary>
    /// Each network failure adds this 3600 s to the current interval.
    /// </summary>
    private const long android_update_fail_next_try = 60 * 60;
    /// <summary>
    /// Once the failure count exceeds 50, Update resets the schedule to its initial state on the
    /// next local-area-network frame.
    /// </summary>
    private const long android_update_checking_threshhold = 50;

    /// <summary>
    /// 选择取消
    /// </summary>
    private bool IsUpdateCanceled = false;
    /// <summary>
    /// 0:未检查更新 1 已检查更新 2: 取消更新 3 再提醒
    /// </summary>
    private int UpdateStatus = 0;
    /// <summary>
    /// 是否强制更新
    /// </summary>
    private bool IsUpdateForced = false;


    #endregion
    #region 按返回键退出
    float startFadingTimep;
    /// <summary>
    /// Holds the Time.time of the last Escape press that showed the exit toast.
    /// </summary>
    float doubleClickStart = 0;
    bool fading;
    int pressExitCount = 0;
    float fadingSpeed = 1;
    /// <summary>
    /// A second Escape press within this many seconds quits the app.
    /// </summary>
    float doubleClickTime = 2;
    #endregion

    //变量**************
    bool ShowUI;
    /// <summary>
    /// The current repeat period. It grows 600, 4200, 7800 and so on as network failures
    /// accumulate.
    /// </summary>
    long updatecheckingInterval = android_update_checking_init_interval;

    //函数
    void Awake()
    {
        // ConfigManager.Load receives EnterGame as its completion callback, so the welcome windows
        // appear only after the configuration loads.
        GuidelinesManager.Instance.Init(this);
        ConfigManager.GetInstance().Load(this, EnterGame);
    }

    void Start()
    {
        AndroidStatusBar.Instance.SetTransparentStatusBar();
    }

    void Update()
    {
        #region 安卓升级
        // The update logic runs only while on a local-area network. With mobile data or no
        // network, nothing in this block is scheduled.
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            // After more than 50 failures, restores the initial interval and state, so the check
            // starts over.
            if (updatecheckingfailcount > android_update_checking_threshhold)
            {
                updatecheckingInterval = android_update_checking_init_interval;
                updatecheckingfailcount = 0;
                IsUpdateCanceled = false;
                UpdateStatus = 0;

            }
            // State 0 with no cancellation starts checks immediately and then every interval.
            // Setting state 1 stops this branch from rescheduling on every frame.
            if (!IsUpdateCanceled && UpdateStatus == 0)
            {
                InvokeRepeating("AndroidUpdateCheck", 0, updatecheckingInterval);
                UpdateStatus = 1;
            }
            else if (IsUpdateCanceled)
            {
                // A cancelled check is re-enabled once the current window allows it. Because
                // AndroidUpdateCheck had set UpdateStatus to 0, the next frame schedules again.
                UIBaseWindow sceneWin = UIManager.GetInstance().GetCurWindows();
                if (sceneWin.CanInvokeUpdateCheck)
                {
                    IsUpdateCanceled = false;
                }
            }
            else if (UpdateStatus == 2)
            {
                // State 2 means the user dismissed a non-forced upgrade dialog. The check restarts
                // after 600 s, and state 3 keeps this branch from running again.
                CancelInvoke("AndroidUpdateCheck");
                InvokeRepeating("AndroidUpdateCheck", android_update_checking_init_interval, updatecheckingInterval);
                UpdateStatus = 3;
            }
        }
        #endregion
        #region 物理键返回
        // On Android, Home and Menu quit the app at once, and the return skips the Escape
        // handling.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKey(KeyCode.Home))
            {
                Application.Quit();
                return;
            }
            else if (Input.GetKey(KeyCode.Menu))
            {
                Application.Quit();
                return;
            }

        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            UIBaseWindow baseWindow = UIManager.GetInstance().GetCurWindows();
            // GameObject.Find returns only active objects, so each test checks whether that window
            // is currently shown. The course picker, work record and full preview windows close
            // back to UIPublicShow.
            if (GameObject.Find("UICoursePicker(Clone)"))
            {
                UIManager.GetInstance().HideWindow(WindowID.WindowID_UICoursePicker);

                UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIPublicShow);//导入本地内核显示窗口
                if (GameObject.Find("UIMessageBox(Clone)"))
                {

                    UIManager.GetInstance().HideWindow(WindowID.WindowID_MessageBox);
                }
                return;
            }
            else if (GameObject.Find("UIWorkRecord(Clone)"))
            {
                UIManager.GetInstance().HideWindow(WindowID.WindowID_UIRecorder);

                UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIPublicShow);//导入本地内核显示窗口
                if (GameObject.Find("UIMessageBox(Clone)"))
                {

                    UIManager.GetInstance().HideWindow(WindowID.WindowID_MessageBox);
                }
                return;
            }
            else if (GameObject.Find("UIFullPreview(Clone)"))
            {

                UIManager.GetInstance().HideWindow(WindowID.WindowID_UIFullPreview);
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIPublicShow);//导入本地内核显示窗口
                return;
            }
            else if (GameObject.Find("UIPublicShow(Clone)"))
            {
                UIPublicShow window = (UIPublicShow)UIManager.GetInstance().GetGameWindow(WindowID.WindowID_UIPublicShow);
                // While UIPublicShow is in its confirm state, Escape is ignored. Otherwise control
                // falls through to the message box and quit logic below.
                if (window.isInConfirmState)
                {
                    return;
                }
            }

            if (GameObject.Find("UIMessageBox(Clone)"))
            {
                // A forced-update dialog cannot be dismissed with Escape.
                if (IsUpdateForced)//强制更新,不能取消对话框
                {
                    return;
                }
                UIManager.GetInstance().HideWindow(WindowID.WindowID_MessageBox);
                return;
            }
            else
            {
                // If the current window is unknown or inactive, the normal window root is scanned
                // from its last child down to index 2, taking the first active child. For example,
                // with 5 children, indices 4, 3 and 2 are checked, and children 0 and 1 are never
                // chosen.
                if (baseWindow == null || GameObject.Find(baseWindow.name) == null)
                {
                    Transform root = UIManager.GetInstance().UINormalWindowRoot;
                    if (root)
                    {
                        for (int i = root.childCount - 1; i > 1; i--)
                        {
                            GameObject child = root.GetChild(i).gameObject;

                            if (child && child.activeSelf)
                            {
                                baseWindow = child.GetComponent<UIBaseWindow>();
                                break;
                            }
                        }
                    }
                }
            }

            // The double-press-to-quit behaviour applies only on Android and only from these
            // top-level screens.
            if (Application.platform == RuntimePlatform.Android && baseWindow != null)
            {
                switch (baseWindow.name)
                {
                    case "UILogin(Clone)":
                    case "UIMainMenu(Clone)":
                    case "UIIndex(Clone)":
                    case "UISideLine(Clone)":
                    case "UIActivityList(Clone)":
                        OnDoubleClickQuit();
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion
    }

    //按两次退出


    void OnDoubleClickQuit()
    {
        // The first press, or a press more than 2 s after the last toast, records the time and
        // shows the toast. A press within 2 s quits. For example, presses at t=10 and t=11.2 quit,
        // but a second press at t=12.5 shows a new toast.
        if (Time.time - doubleClickStart > doubleClickTime)
        {
            doubleClickStart = Time.time;
            Toast toast = Toast.GetInstance("再按一次返回键退出", () =>
            {
                startFadingTimep = 0;
                fading = false;
                if (startFadingTimep > 2)
                {
                    startFadingTimep = 0;
                    pressExitCount = 0;
                    fading = false;
                }
                if (pressExitCount > 2)
                    Application.Quit();
            });
            toast.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280f);
        }
        else
        {
            Debug.Log("Press twice......................................");
            Application.Quit();
        }
    }

    #region 安卓升级
    /// <summary>
    /// InvokeRepeating calls this method. If the current window disallows checks, scheduling stops
    /// and the check is marked cancelled with state 0, and Update re-enables it later.
    /// </summary>
    public void AndroidUpdateCheck()
    {

        UIBaseWindow sceneWin = UIManager.GetInstance().GetCurWindows();
        if (!sceneWin.CanInvokeUpdateCheck)
        {
            CancelInvoke("AndroidUpdateCheck");
            IsUpdateCanceled = true;
            UpdateStatus = 0;
            return;
        }

        // No network or mobile data counts as a failure. The interval grows by 3600 s and the
        // check is rescheduled with the new value as both delay and period, for example from 600
        // to 4200 after the first failure.
        if (Application.internetReachability == NetworkReachability.NotReachable || Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            Debug.Log(string.Format("==================network not match {0} =======================", updatecheckingInterval));
            updatecheckingfailcount++;


            updatecheckingInterval = updatecheckingInterval + android_update_fail_next_try;

            CancelInvoke("AndroidUpdateCheck");
            InvokeRepeating("AndroidUpdateCheck", updatecheckingInterval, updatecheckingInterval);

            // After the 51st failure, the repeating check stops and is marked cancelled.
            if (updatecheckingfailcount > android_update_checking_threshhold || !sceneWin.CanInvokeUpdateCheck)
            {
                CancelInvoke("AndroidUpdateCheck");
                IsUpdateCanceled = true;
                UpdateStatus = 0;
            }
        }
        else
        {
            // Closes any open message box before querying version information.
            if (GameObject.Find("UIMessageBox(Clone)"))
            {
                UIManager.GetInstance().HideWindow(WindowID.WindowID_MessageBox);
            }

            // Stores the upgrade flag in the configuration and saves it before any dialog is
            // shown.
            ConfigManager.GetInstance().GetNewVersionInfo(this, (CurrentVersionInfo versionInfo) =>
               {
                   ConfigManager.GetInstance().obj.IsHasNewVersion = versionInfo.Upgrade;
                   ConfigManager.GetInstance().Save();
                   if (versionInfo.Upgrade)
                   {
                       IsUpdateForced = versionInfo.UpgradeForced;
                       // The forced dialog offers no cancel action. The optional dialog's cancel
                       // action sets UpdateStatus to 2, which Update turns into a 600 s delayed
                       // restart.
                       if (IsUpdateForced)
                       {
                           UIManager.GetInstance().ShowVersionUpgrade("发现新版本", versionInfo.UpgradeMsgs, "立即更新", () =>
                          {
                            appVersionUpdate(versionInfo.DownloadUrl, versionInfo);
                            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIVersionUpgrade);
                        }, false, null);
                       }
                       else
                       {//Cancel
                           UIManager.GetInstance().ShowVersionUpgrade("发现新版本", versionInfo.UpgradeMsgs, "立即更新", () =>
                          {
                            appVersionUpdate(versionInfo.DownloadUrl, versionInfo);
                            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIVersionUpgrade);
                        }, true, () =>
                        {
                            UpdateStatus = 2;
                            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIVersionUpgrade);
                        });
                       }
                   }
                   else
                   {
                       // When there is no upgrade, this calls the activity's deleteApk method and
                       // then releases both Java references.
                       AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                       AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                       jo.Call("deleteApk");
                       jo.Dispose();
                       jc.Dispose();
                   }
               }
            );
        }
    }

    /// <summary>
    /// Passes the download URL, the version code and the Unity version to the current activity's
    /// downloadApk method.
    /// </summary>
    private void appVersionUpdate(string download_url, CurrentVersionInfo versionInfo)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("downloadApk", new object[] { download_url, versionInfo.VersionCode, Application.unityVersion });
    }
    #endregion
    #region 资料更新图片回调
    /// <summary>
    /// Runs after the configuration has loaded. It resets the menu index and opens the welcome and
    /// buff windows.
    /// </summary>
    void EnterGame()
    {
        GlbUIControl.CurrentMenuIndex = 0;
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Welcome);
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIBuff);
    }
    /// <summary>
    /// Records the photo path in H5WorkManager first, then tells UIPublicShow that an image was
    /// picked.
    /// </summary>
    void messgae(string str)
    {
        print("进入了messgae---" + str);
        H5WorkManager.GetInstance().addPhotoPath(str);
        UIPublicShow _UIPublicShow = (UIPublicShow)UIManager.GetInstance().GetGameWindow(WindowID.WindowID_UIPublicShow);
        _UIPublicShow.CallBackImagePicker();
    }
    /// <summary>
    /// Starts the add-kid window's avatar upload coroutine on this MonoBehaviour, using the given
    /// path.
    /// </summary>
    void AddUserIcon(string str)
    {
        UIAddKidMsg _UIAddKidMsg = (UIAddKidMsg)UIManager.GetInstance().GetGameWindow(WindowID.WindowID_UIAddKidMsg);
        StartCoroutine(_UIAddKidMsg.UploadAvatarCallBack(str));
    }
    /// <summary>
    /// Same as AddUserIcon, but for the kid-info window.
    /// </summary>
    void EditUserIcon(string str)
    {
        UIKidmsg _UIKidmsg = (UIKidmsg)UIManager.GetInstance().GetGameWindow(WindowID.WindowID_Kidmsg);
        StartCoroutine(_UIKidmsg.UploadAvatarCallBack(str));
    }
    /// <summary>
    /// Shows the given sex text and clears the placeholder only when the text is non-empty.
    /// </summary>
    void setInfantSex(string msg)
    {
        print("进入了setInfantSex---" + msg);
        UIKidmsg _UIKidmsg = (UIKidmsg)UIManager.GetInstance().GetGameWindow(WindowID.WindowID_Kidmsg);
        _UIKidmsg.textSex.text = msg;


        if (!"".Equals(msg))
        {
            _UIKidmsg.infantPlaceholder.text = "";
        }
    }

    /// <summary>
    /// Expects "code~target", for example "86~1", which sets the register window to show "+86" with
    /// countryCode "86". Target 0 is the login window and 2 is UIFindsec. A string without '~'
    /// throws IndexOutOfRangeException at the second Split.
    /// </summary>
    void setCountryCode(string cc)
    {
        Debug.LogError(cc);
        string str = cc.Split('~')[0];
        string ty = cc.Split('~')[1];
        if (ty.Equals("0"))
        {
            UILogin _UILogin = (UILogin)UIManager.GetInstance().GetGameWindow(WindowID.WindowID_Login);
            _UILogin.countryText.text = "+" + str;
            _UILogin.countryCode = str;
        }
        if (ty.Equals("1"))
        {
            UIRegister _UIRegister = (UIRegister)UIManager.GetInstance().GetGameWindow(WindowID.WindowID_Register);
            _UIRegister.countryText.text = "+" + str;
            _UIRegister.countryCode = str;
        }
        if (ty.Equals("2"))
        {
            UIFindsec _UIFindsec = (UIFindsec)UIManager.GetInstance().GetGameWindow(WindowID.WindowID_Findsec);
            _UIFindsec.countryText.text = "+" + str;
            _UIFindsec.countryCode = str;
        }
    }

    /// <summary>
    /// This and the following callbacks accept a string and do nothing with it.
    /// </summary>
    void callback_datePickerChanged(string date_str)
    {

    }
    void callback_chooseGender(string gender)
    {

    }
    void callback_systemVersion(string version_str)
    {

    }
    void ChoosePhotoCallBack_Base64(string base64)
    {

    }
    void ChoosePhotoCallBack_System_Path(string imagePath)
    {

    }
    void callBack_chooseVideo(string videoPath)
    {

    }
    void callback_PickImage_With_Base64(string base64)
    {

    }
    void callback_CountryCode(string countryCode)
    {

    }


    /// <summary>
    /// The cast window evaluates to false when it is missing or destroyed, so the height string is
    /// forwarded only to a live main menu.
    /// </summary>
    void callback_huaweiBottomBar(string navigationBarHeight)
    {
        UIMainMenu mainmenu = (UIMainMenu)UIManager.GetInstance().GetGameWindow(WindowID.WindowID_UIMainMenu);
        if (mainmenu)
        {
            mainmenu.updateBottomMianMenu(navigationBarHeight);
        }
    }


    /// <summary>
    /// Records the recorded video's path, then notifies UIPublicShow only if that window exists.
    /// </summary>
    void callback_shortvideoRecording(string localFilePath)
    {
        print("进入了短视频回调---" + localFilePath);
        H5WorkManager.GetInstance().addVideoPath(localFilePath);
        UIPublicShow _UIPublicShow = (UIPublicShow)UIManager.GetInstance().GetGameWindow(WindowID.WindowID_UIPublicShow);
        if (_UIPublicShow)
        {
            _UIPublicShow.CallBackVideoPicker();
        }
    }

    /// <summary>
    /// Calls the current activity's ShowStatus method with an empty string, and logs any exception
    /// instead of rethrowing it.
    /// </summary>
    void ShowStatus()
    {
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            if (jo != null)
            {
                jo.Call("ShowStatus", string.Empty);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }
    #endregion
}
