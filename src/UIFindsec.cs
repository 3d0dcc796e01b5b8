/*
 * Password-reset screen: the user enters a phone number, requests a verification code, then
 * submits the code with a new password. A successful code request starts a 60-second countdown
 * driven by InvokeRepeating, and further requests during it only reshow the timer. A successful
 * reset stores the returned account id and token and returns to the login window.
 */
using UnityEngine;
using UnityEngine.UI;
using PriveRia;
using Assets.Scripts.UIModule;

public class UIFindsec : UIBaseWindow
{
    InputField phone;
    InputField checkCode;
    Text sec;
    Text checkCodeText;
    InputField password1;
    InputField password2;
    /// <summary>
    /// A value of 60 means no countdown is running; any lower value means one is in progress.
    /// </summary>
    private int maxSec = 60;
    Color oldColor;
    GameObject scrollView;
    /// <summary>
    /// 国家代码文本显示
    /// </summary>
    public Text countryText;

    /// <summary>
    /// Sent as RegionCode with every code request; defaults to 86.
    /// </summary>
    public string countryCode = "86";

    public UIFindsec()
        : base()
    {

    }
    void Awake()
    {
        BtnOnClick("UIFindsec_OKBtn", OnClick);
        BtnOnClick("UIFindsec_GetSignUpCode", OnClick); 
        BtnOnClick("Button_back", OnClick);
        BtnOnClick("UICountryCode_Btn",OnClick);
        sec = GameUtility.FindDeepChild<Text>(this.gameObject, "UIFindsec_GetSignUpCode_Sec");
        checkCodeText = GameUtility.FindDeepChild<Text>(this.gameObject, "UIFindsec_GetSignUpCode_Text");
        // The label's colour is saved so it can be restored after the countdown greys it.
        oldColor = checkCodeText.color;
        countryText = GameUtility.FindDeepChild(this.gameObject,"UICountryCode_Text").GetComponent<Text>();
        phone = GameUtility.FindDeepChild(this.gameObject, "UIFindsec_InputMF").GetComponent<InputField>();
        checkCode = GameUtility.FindDeepChild(this.gameObject, "UIFindsec_InputNum").GetComponent<InputField>();
        password1 = GameUtility.FindDeepChild(this.gameObject, "UIFindsec_InputSec").GetComponent<InputField>();
        password2 = GameUtility.FindDeepChild(this.gameObject, "UIFindsec_InputSec2").GetComponent<InputField>();
    }
    void OnClick(GameObject go)
    {
        if (go.name == "UIFindsec_OKBtn")
        {
            //直接提交验证码
            if (phone.text == string.Empty)
            {
                Toast.GetInstance("请输入手机号！").DisplayUnityToast("Canvas", 1.5f);
                return;
            }
            if (checkCode.text == string.Empty)
            {
                Toast.GetInstance("请输入验证码！").DisplayUnityToast("Canvas", 1.5f);
                return;
            }
            if (password1.text == string.Empty)
            {
                Toast.GetInstance("请输入密码！").DisplayUnityToast("Canvas", 1.5f);
                return;
            }
            if (password1.text.CompareTo(password2.text) != 0)
            {
                Toast.GetInstance("两次密码输入不一致！").DisplayUnityToast("Canvas", 1.5f);
                return;
            }
            CheckForgetPasswordCode message = new CheckForgetPasswordCode();
            message.Phone = phone.text;
            message.CheckCode = checkCode.text;
            // The password is sent as the hash returned by HTTPClient.GetSHA1, not as typed.
            message.Password = HTTPClient.GetSHA1(password1.text);
            StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_CheckForgetPasswordCode, message, RectPostMsg));
        }
        else if (go.name == "UIFindsec_GetSignUpCode")
        {
            if (phone.text == string.Empty)
            {
                Toast.GetInstance("请输入手机号码！").DisplayUnityToast("Canvas", 1.5f);
                return;
            }
            // While a countdown is running, no new request is sent; the timer is only made visible
            // again.
            if (maxSec < 60)
            {
                checkCodeText.gameObject.SetActive(false);
                sec.gameObject.SetActive(true);
                return;
            }
            ForgetPassword message = new ForgetPassword();
            message.Phone = phone.text;
            message.RegionCode = countryCode;
            StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_ForgetPassword, message, RectPostCode));            
        }
        if (go.name == "Button_back")
        {
            OnUIHide();
        }
        if (go.name == "UICountryCode_Btn")
        {
            // Calls selectCountryCode with the argument 2 on the current Android activity, reached
            // through Unity's UnityPlayer class; both Java handles are disposed afterwards.
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("selectCountryCode",2);
            jo.Dispose();
            jc.Dispose();
        }
    }
    public override void OnUIShow()
    {
        // Resets the timer and every field each time the window is shown, cancelling any countdown
        // left from an earlier visit.
        CanInvokeUpdateCheck = false;
        this.CancelInvoke();
        maxSec = 60;
        sec.gameObject.SetActive(false);
        checkCodeText.color = oldColor;
        checkCodeText.gameObject.SetActive(true);

        phone.text = string.Empty;
        checkCode.text = string.Empty;
        password1.text = string.Empty;
        password2.text = string.Empty;
    }

    /// <summary>
    /// Runs once per second. The first call, made right after the code is sent, turns 60 into 59.
    /// On reaching 0, the repeat is cancelled, maxSec returns to 60 and the label comes back, so
    /// the last text written is 60s on the now hidden timer.
    /// </summary>
    private void UpdateSec()
    {
        maxSec--;
        checkCodeText.gameObject.SetActive(false);
        sec.gameObject.SetActive(true);
        if (maxSec == 0)
        {
            this.CancelInvoke();
            maxSec = 60;
            checkCodeText.color = oldColor;
            sec.gameObject.SetActive(false);
            checkCodeText.gameObject.SetActive(true);
        }
        sec.text = maxSec + "s";
    }
    private void RectPostMsg(SimpleJSON.JSONNode N)
    {
        // Success is decided only by CheckCodeSucc; the reply's Message field is not read here.
        bool CheckSucc = N["Data"]["CheckCodeSucc"].AsBool;
        string AccountId = (string)N["Data"]["AccountId"];
        string UserToken = (string)N["Data"]["UserToken"];
        Debug.Log("RectPostMsgOK:" + AccountId);
        if (!CheckSucc)
        {
            Toast.GetInstance("密码修改失败").DisplayUnityToast("Canvas", 1.5f);
        }
        else
        {
            ConfigManager.GetInstance().obj.AccountId = AccountId;
            ConfigManager.GetInstance().obj.UserToken = UserToken;
            ConfigManager.GetInstance().Save();
            OnUIHide();
        }
    }
    private void RectPostCode(SimpleJSON.JSONNode N)
    {
        if ((string)N["Message"] != "OK")
        {
            Toast.GetInstance("请确认手机号后重新输入！").DisplayUnityToast("Canvas", 1.5f);
            return;
        }
        checkCodeText.color = new Color(0.5f, 0.5f, 0.5f, 1);
        // Repeats every second after a one-second delay; the immediate call shows 59s at once
        // instead of after the first second.
        this.InvokeRepeating("UpdateSec", 1, 1);
        UpdateSec();
        Debug.Log("RectPostCodeOK");

    }
    /// <summary>
    /// Hiding always returns to login, both from the back button and after a successful reset.
    /// </summary>
    public override void OnUIHide()
    {
        UIManager.GetInstance().HideWindow(WindowID.WindowID_Findsec);
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Login);
    }
}
