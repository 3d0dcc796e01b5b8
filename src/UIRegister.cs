/*
 * Runs the sign-up form: phone, verification code, two password fields and a region code. Asking
 * for a code checks the phone and sends GetSignUpCode. An accepted reply starts a 60-second
 * countdown through InvokeRepeating on UpdateSec, and new requests are blocked while it runs.
 * Submitting checks each field in turn, hashes the password with SHA-1 and sends SignUpCheck. On
 * success the returned account id, token and phone are saved to config and the add-kid window
 * opens; showing the window again cancels any countdown and restores the code button.
 */
using Assets.Scripts.UIModule;
using UnityEngine;
using UnityEngine.UI;
using PriveRia;

public class UIRegister : UIBaseWindow
{
    [HideInInspector]
    public GlobalControl glb_Control;
    private Text phone;
    private Text checkCode;
    private Text sec;
    private Text checkCodeText;

    private InputField password1;
    private InputField password2;

    private Color oldColor;
    private GameObject scrollView;

    public GameObject uiregister_SkipBtn;

    public Text countryText;
    
    /// <summary>
    /// Counts down once per second; any value below 60 means a countdown is running, which blocks
    /// new code requests.
    /// </summary>
    int maxSec = 60;

    /// <summary>
    /// Sent as RegionCode with both the code request and the sign-up request.
    /// </summary>
    public string countryCode = "86";

    private void Awake()
    {
        // Looks the GlobalControl up on the scene object named "UIManager".
        glb_Control = GameObject.Find("UIManager").GetComponent<GlobalControl>();
        BtnOnClick("UIRegister_loginExist", OnClick);
        BtnOnClick("UIRegister_OKBtn", OnClick);
        BtnOnClick("UIRegister_GetSignUpCode", OnClick);

        BtnOnClick("Button_back", OnClick);

        BtnOnClick("UICountryCode_Btn",OnClick);

        countryText = GameUtility.FindDeepChild(gameObject, "UICountryCode_Text").GetComponent<Text>();
        phone = GameUtility.FindDeepChild<Text>(gameObject, "UIRegister_InputMF_Text");
        checkCode = GameUtility.FindDeepChild<Text>(gameObject, "UIRegister_InputNum_Text");
        sec = GameUtility.FindDeepChild<Text>(gameObject, "UIRegister_GetSignUpCode_Sec");
        checkCodeText = GameUtility.FindDeepChild<Text>(gameObject, "UIRegister_GetSignUpCode_Text");
        // Kept so the code label can drop its greyed countdown color when the countdown ends or
        // the window is shown.
        oldColor = checkCodeText.color;

        password1 = GameUtility.FindDeepChild(gameObject, "UIRegister_InputSec").GetComponent<InputField>();
        password2 = GameUtility.FindDeepChild(gameObject, "UIRegister_InputSec2").GetComponent<InputField>();
    }

    private void OnClick(GameObject go)
    {
        if (go.name == "UIRegister_OKBtn")
        {
            // Fields are checked in order and the first empty or mismatched one shows a toast and
            // stops; an empty phone is reported before an empty code.
            if (phone.text == string.Empty)
            {
                Toast toast = Toast.GetInstance("请输入手机号!", null);
                toast.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280);
                return;
            }
            if (checkCode.text == string.Empty)
            {
                Toast toast = Toast.GetInstance("请输入验证码!", null);
                toast.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280);
                return;
            }

            if (password1.text == string.Empty)
            {
                Toast toast = Toast.GetInstance("请输入密码!", null);
                toast.DisplayUnityToast("Canvas", 1.5f,string.Empty , -280);
                return;
            }

            // Any difference between the two password fields blocks submission.
            if (password1.text.CompareTo(password2.text) != 0)
            {
                Toast toast = Toast.GetInstance("两次密码输入不一致!", null);
                toast.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280);
                return; 
            }

            SignUpCheck param = new SignUpCheck();
            param.Phone = phone.text;
            param.CheckCode = checkCode.text;
            // The password is sent as the SHA-1 hash produced by HTTPClient.GetSHA1, not as the
            // typed text.
            param.Password = HTTPClient.GetSHA1(password1.text);
            param.RegionCode = countryCode;
            StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_SignUpCheck, param, RectPostMsg, false));
        }
        else if (go.name == "UIRegister_loginExist")
        {
            OnUIHide();
        }
        else if (go.name == "UIRegister_GetSignUpCode")
        {
            if (phone.text == string.Empty)
            {


                Toast toast = Toast.GetInstance("请输入手机号码", null);
                toast.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280);
                return;
            }

            // During a countdown, a click only re-shows the seconds label and sends nothing.
            if (maxSec < 60)
            {
                checkCodeText.gameObject.SetActive(false);
                sec.gameObject.SetActive(true);
                return;
            }

            GetSignUpCode param = new GetSignUpCode();
            param.Phone = phone.text;
            param.RegionCode = countryCode;
            StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_GetSignUpCode, param, RectPostCode, false));
        }
        else if (go.name == "Button_back")
        {
            OnUIHide();
        }
        else if(go.name == "UICountryCode_Btn")
        {
            // Calls selectCountryCode with argument 1 on the current Android activity through JNI,
            // then disposes both Java references.
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("selectCountryCode",1);
            jo.Dispose();
            jc.Dispose();
        }
    }

    public override void OnUIShow()
    {
        CanInvokeUpdateCheck = false;
        // Stops any UpdateSec repeats left over from an earlier showing before the countdown state
        // is reset to 60.
        CancelInvoke();
        maxSec = 60;
        sec.gameObject.SetActive(false);
        checkCodeText.color = oldColor;
        checkCodeText.gameObject.SetActive(true);
    }

    public override void OnUIHide()
    {
        UIManager.GetInstance().HideWindow(WindowID.WindowID_Register);
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Login);
    }

    /// <summary>
    /// The first call, made from RectPostCode, takes 60 to 59 and shows "59s". At 0 it cancels the
    /// repeats, resets to 60 and restores the code button, so the hidden seconds label then holds
    /// "60s".
    /// </summary>
    private void UpdateSec()
    {
        maxSec--;
        checkCodeText.gameObject.SetActive(false);
        sec.gameObject.SetActive(true);
        if (maxSec == 0)
        {
            CancelInvoke();
            maxSec = 60;
            checkCodeText.color = oldColor;
            sec.gameObject.SetActive(false);
            checkCodeText.gameObject.SetActive(true);
        }

        sec.text = maxSec + "s";
    }

    private void RectPostMsg(SimpleJSON.JSONNode N)
    {
        // SignupSucc alone decides the outcome; AccountId and UserToken are read even when it is
        // false.
        bool isSucceed = N["Data"]["SignupSucc"].AsBool;
        string AccountId = (string)N["Data"]["AccountId"];
        string UserToken = (string)N["Data"]["UserToken"];

        Debug.Log("RectPostMsgOK:" + AccountId);
        if(isSucceed)
        {
            ConfigManager.GetInstance ().obj.AccountId = AccountId;
            ConfigManager.GetInstance ().obj.UserToken = UserToken;
            ConfigManager.GetInstance ().obj.Phone = phone.text;
            ConfigManager.GetInstance ().Save ();

            UIManager.GetInstance().HideWindow(WindowID.WindowID_Register);
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIAddKidMsg);

        }
        else
        {
            Toast toast = Toast.GetInstance("注册失败！", null);
            toast.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280);
        }
    }

    private void RectPostCode(SimpleJSON.JSONNode N)
    {
        string Message = (string)N["Message"];
        // The three codes "001", "002" and "003" each show their own toast and stop here; any
        // other message starts the countdown.
        if (Message == "001")
        {
            Toast toast = Toast.GetInstance("手机号码已存在", null);
            toast.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280);
            return;
        }
        else if (Message == "002")
        {
            Toast toast = Toast.GetInstance("短信验证码错误", null);
            toast.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280);
            return;
        }
        else if(Message == "003")
        {
            Toast toast = Toast.GetInstance("请确认手机号后重新输入！", null);
            toast.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280);
            return;
        }
        // Calling UpdateSec once now shows the countdown immediately, since the repeats start only
        // after a 1-second delay and then run every second.
        UpdateSec();
        checkCodeText.color = new Color(0.5f,0.5f,0.5f,1f);
        InvokeRepeating("UpdateSec", 1, 1);
        Debug.Log("RectPostCodeOK");
    }
}
