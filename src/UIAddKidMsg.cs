/*
 * Collects a child's name, nickname, birthday, sex, optional organisation code and avatar, checks
 * them, and posts them to the add-infant API. On success it stores the returned ids and the
 * entered values in the ConfigManager settings, saves them, and switches to the home window with
 * the main menu. The birthday comes from an Android DatePickerDialog whose callback runs on the
 * Android UI thread, not Unity's main thread. That callback therefore only writes the static
 * selectedDate and flag, and Update copies them into the label on the next frame. The avatar path
 * arrives through UploadAvatarCallBack, which reads the file, uploads it, keeps the returned URL
 * for the request, and downloads it again to show it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using PriveRia;

// 添加宝宝（WindowID_UIAddKidMsg）：注册后填写第一个宝宝的资料，添加成功后进入首页
public class UIAddKidMsg : UIBaseWindow
{
    /// <summary>
    /// Static so the Java date callback, which has no window instance, can write it.
    /// </summary>
    public static DateTime selectedDate = DateTime.Now;

    public static bool changeSelectedDate = false;

    private InputField inputName;
    private InputField inputNick;
    private InputField organCode;
    private Text inputBirthday;
    private Toggle boyToggle;
    private Toggle girlToggle;
    private RawImage userIcon;

    // 上传成功的头像地址
    private string avatarUrl = string.Empty;

    private void Awake()
    {
        inputName = GameUtility.FindDeepChild<InputField>(gameObject, "UIAddKidMsg_InputName");
        inputNick = GameUtility.FindDeepChild<InputField>(gameObject, "UIAddKidMsg_InputNickname");
        organCode = GameUtility.FindDeepChild<InputField>(gameObject, "UIAddKidMsg_OrganCode");
        inputBirthday = GameUtility.FindDeepChild<Text>(gameObject, "UIAddKidMsg_btnBirthday_Text");
        userIcon = GameUtility.FindDeepChild<RawImage>(gameObject, "UIAddKidMsg_UserIcon");
        boyToggle = ToggleOnClick("UIAddKidMsg_Boy", OnSexChanged);
        girlToggle = ToggleOnClick("UIAddKidMsg_Girl", OnSexChanged);
        BtnOnClick("UIAddKidMsg_OKBtn", OnClick);
        BtnOnClick("UIAddKidMsg_btnBirthday", OnClick);
        BtnOnClick("UIAddKidMsg_ChangeIcon", OnClick);
    }

    private void Update()
    {
        if (changeSelectedDate)
        {
            inputBirthday.text = selectedDate.ToString("yyyy-MM-dd");
            changeSelectedDate = false;
        }
    }

    public override void OnUIShow()
    {
        CanInvokeUpdateCheck = false;
        inputName.text = string.Empty;
        inputNick.text = string.Empty;
        organCode.text = string.Empty;
        boyToggle.isOn = false;
        girlToggle.isOn = false;
        avatarUrl = string.Empty;
        // Today fills the birthday label, ten characters in yyyy-MM-dd, until a date is picked.
        selectedDate = DateTime.Now;
        inputBirthday.text = selectedDate.ToString("yyyy-MM-dd");
    }

    // 男、女只能选一个
    private void OnSexChanged(GameObject go)
    {
        // Only a toggle that just turned on clears the other; unchecking one leaves both off,
        // which SelectedSex reports as empty.
        if (go == boyToggle.gameObject && boyToggle.isOn)
        {
            girlToggle.isOn = false;
        }
        else if (go == girlToggle.gameObject && girlToggle.isOn)
        {
            boyToggle.isOn = false;
        }
    }

    private string SelectedSex()
    {
        return boyToggle.isOn ? "男" : girlToggle.isOn ? "女" : string.Empty;
    }

    private void OnClick(GameObject go)
    {
        // One handler serves the three buttons, told apart by the object names given to BtnOnClick
        // in Awake.
        if (go.name == "UIAddKidMsg_OKBtn")
        {
            AddKid();
        }
        else if (go.name == "UIAddKidMsg_btnBirthday")
        {
            // 安卓日期选择框
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                // Android dialogs must be built on the Android UI thread, hence runOnUiThread.
                jo.Call("runOnUiThread", new AndroidJavaRunnable(delegate
                {
                    // DatePickerDialog counts months from 0, so March is passed as 2.
                    AndroidJavaObject dialog = new AndroidJavaObject("android.app.DatePickerDialog", jo, 3, new DateCallback(), selectedDate.Year, selectedDate.Month - 1, selectedDate.Day);
                    dialog.Call("show");
                }));
            }
        }
        else if (go.name == "UIAddKidMsg_ChangeIcon")
        {
            // 相册选图，选好后原生端调 Plugins.AddUserIcon(path)
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            if (jo != null)
            {
                jo.Call("TakePhoto", "1,addUserIcon");
            }
        }
    }

    private static void ShowToast(string msg)
    {
        Assets.Scripts.UIModule.Toast.GetInstance(msg).DisplayUnityToast("Canvas", 1.5f, string.Empty, -280f);
    }

    #region 添加宝宝
    private void AddKid()
    {
        // Checks run in order and stop at the first failure with one toast; text of only spaces is
        // not empty and passes.
        if (inputName.text == string.Empty)
        {
            ShowToast("请输入孩子姓名！");
            return;
        }
        if (inputNick.text == string.Empty)
        {
            ShowToast("请输入孩子昵称！");
            return;
        }
        if (inputBirthday.text.Length < 8)
        {
            ShowToast("请选择出生日期！");
            return;
        }
        if (SelectedSex() == string.Empty)
        {
            ShowToast("请选择孩子性别！");
            return;
        }
        AddInfant ai = new AddInfant();
        ai.Name = inputName.text;
        ai.NickName = inputNick.text;
        // Sent as 1 for 男 and 2 for 女, matching the KidGenderValue stored on success.
        ai.Gender = SelectedSex() == "男" ? "1" : "2";
        ai.Birth = inputBirthday.text;
        ai.Province = "1";
        ai.City = "1";
        ai.District = "1";
        ai.AccountId = ConfigManager.GetInstance().obj.AccountId;
        ai.Avatar = avatarUrl;
        ai.OrganCode = organCode.text.Trim();
        // RecvAddInfant reads the form fields again when the reply arrives, so it stores what they
        // hold then.
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_AddInfant, ai, RecvAddInfant, true, string.Empty, null, API_VER.VER_11));
    }

    private void RecvAddInfant(JSONNode N)
    {
        string message = (string)N["Message"];
        // Any non-OK reply keeps the window and its fields as they are.
        if (message != "OK")
        {
            // 004：园所码错误
            ShowToast(message == "004" ? "园所码错误！" : "添加失败");
            return;
        }
        JSONNode data = N["Data"];
        ConfigManager.ConfigObj obj = ConfigManager.GetInstance().obj;
        obj.InfantId = data["InfantId"].Value;
        obj.KidName = inputName.text;
        obj.NickName = inputNick.text;
        obj.KidBirthday = inputBirthday.text;
        obj.KidGender = SelectedSex();
        obj.KidGenderValue = obj.KidGender == "女" ? 2 : 1;
        obj.KidAvatar = avatarUrl;
        obj.OrganCode = organCode.text.Trim();
        obj.OrganId = data["OrganId"].Value == "0" ? string.Empty : data["OrganId"].Value;
        obj.OrganName = data["OrganName"].Value;
        ConfigManager.GetInstance().Save();

        // This window is destroyed before home opens; the main menu is shown last so it sits on
        // top and, being excluded from shownOrder, leaves home as the current window.
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIAddKidMsg);
        GlbUIControl.CurrentMenuIndex = 0;
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Home);
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMainMenu);
    }
    #endregion

    #region 头像
    // Plugins.AddUserIcon 调用：读出选好的图片，上传后显示
    public IEnumerator UploadAvatarCallBack(string path)
    {
        // A null or empty path ends here, keeping the current avatarUrl.
        if (string.IsNullOrEmpty(path))
        {
            yield break;
        }
        List<KeyValuePair<string, object>> postImage = new List<KeyValuePair<string, object>>();
        using (WWW www = new WWW("file:///" + path))
        {
            yield return www;
            if (www.error != null)
            {
                Debug.Log("LoadFile Error:" + www.error);
                yield break;
            }
            postImage.Add(new KeyValuePair<string, object>("File", www.bytes));
        }
        // Yielding the upload makes this coroutine finish only after the reply has been handled;
        // callers must run it with StartCoroutine.
        yield return HTTPClient.GetInstance().SendMessageByDic(HTTPApiID.HTTPApiID_UploadAvatart, postImage, RecvUploadAvatart, true, ".jpg", null, "1.0");
    }

    private void RecvUploadAvatart(JSONNode N)
    {
        if ((string)N["Message"] != "OK")
        {
            ShowToast("头像上传失败");
            return;
        }
        // Set only after a successful upload, so a failed one keeps the previous URL, which is
        // empty after OnUIShow.
        avatarUrl = (string)N["Data"]["FileUrl"];
        StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(avatarUrl, RectUserIconTexture, null, true, "tmp_images", "my_avatar_", 72));
    }

    private void RectUserIconTexture(Texture2D tex)
    {
        if (tex != null && userIcon != null)
        {
            userIcon.texture = tex;
        }
    }
    #endregion

    /// <summary>
    /// Unity forwards calls on the Java interface to a method of the same name and parameters, so
    /// onDateSet must keep Java's name and signature even though it is private.
    /// </summary>
    private class DateCallback : AndroidJavaProxy
    {
        public DateCallback() : base("android.app.DatePickerDialog$OnDateSetListener")
        {
        }

        private void onDateSet(AndroidJavaObject view, int year, int monthOfYear, int dayOfMonth)
        {
            // Java's monthOfYear is 0-based: 0 becomes January.
            selectedDate = new DateTime(year, monthOfYear + 1, dayOfMonth);
            changeSelectedDate = true;
        }
    }
}
