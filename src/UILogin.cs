/*
 * Login window. It checks the phone and password fields and sends the phone with a SHA-1 hash of
 * the password. On success it stores the account id and token, loads the account through
 * ConfigManager and switches to the home and main menu windows. Other buttons open password
 * recovery, registration, a web page or the native country code picker, or enter without an
 * account. Each show clears the stored config and both fields.
 */
using SimpleJSON;
using System;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using PriveRia;
public class UILogin : UIBaseWindow
{
	private InputField phone;

	private InputField password;

	public GlbUIControl glbui_Control;

	private GameObject scrollView;

	public Text countryText;

	public string countryCode;

	public UILogin()
	{
	}

	private void Awake()
	{
		glbui_Control = GameObject.Find("UIManager").GetComponent<GlbUIControl>();
		BtnOnClick("UILogin_OKBtn", OnClick);
		BtnOnClick("UILogin_FindSec", OnClick);
		BtnOnClick("UILogin_RegisterAccount", OnClick);
		BtnOnClick("UILogin_Unlog", OnClick);
		BtnOnClick("UICountryCode_Btn", OnClick);
		BtnOnClick("Account_Pact_Btn", OnClick);
		phone = GameUtility.FindDeepChild(base.gameObject, "UILogin_InputMF").GetComponent<InputField>();
		password = GameUtility.FindDeepChild(base.gameObject, "UILogin_InputSec").GetComponent<InputField>();
		countryText = GameUtility.FindDeepChild(base.gameObject, "UICountryCode_Text").GetComponent<Text>();
		// Hides the mobile keyboard's own text field that appears above the keyboard.
		phone.shouldHideMobileInput = true;
		password.shouldHideMobileInput = true;
	}

	private void Update()
	{
		// On Android, Home or Menu held, or Escape pressed, quits the app, so going back from the
		// login screen exits.
		if (Application.platform == RuntimePlatform.Android && (Input.GetKey(KeyCode.Home) || Input.GetKey(KeyCode.Menu) || Input.GetKeyDown(KeyCode.Escape)))
		{
			Application.Quit();
		}
	}

	private void OnClick(GameObject go)
	{
		if (go.name == "UILogin_OKBtn")
		{
			// The phone is checked before the password, and each tap shows at most one toast.
			if (phone.text == string.Empty)
			{
				Assets.Scripts.UIModule.Toast instance = Assets.Scripts.UIModule.Toast.GetInstance("请输入手机号码");
				instance.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280f);
			}
			else if (password.text == string.Empty)
			{
				Assets.Scripts.UIModule.Toast instance2 = Assets.Scripts.UIModule.Toast.GetInstance("请输入密码");
				instance2.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280f);
			}
			else
			{
				Login login = new Login();
				login.Phone = phone.text;
				// The request carries only the SHA-1 hash from HTTPClient.GetSHA1, not the typed
				// password.
				login.Password = HTTPClient.GetSHA1(password.text);
				StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_Login, login, RectPostMsg, false, string.Empty, null, API_VER.VER_11));
			}
		}
		else if (go.name == "UILogin_FindSec")
		{
			UIManager.GetInstance().ShowWindow(WindowID.WindowID_Findsec);
			UIManager.GetInstance().HideWindow(WindowID.WindowID_Login);
		}
		else if (go.name == "UILogin_RegisterAccount")
		{
			UIManager.GetInstance().HideWindow(WindowID.WindowID_Login);
			UIManager.GetInstance().ShowWindow(WindowID.WindowID_Register);
		}
		else if (go.name == "UILogin_Unlog")
		{
			// Enters without an account: the home and main menu windows open, and InfantId "-1"
			// with a fixed token string is saved in config.
			UIManager.GetInstance().HideWindow(WindowID.WindowID_Login);
			UIManager.GetInstance().ShowWindow(WindowID.WindowID_Home);
			UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMainMenu);
			ConfigManager.GetInstance().obj.InfantId = "-1";
			ConfigManager.GetInstance().obj.UserToken = "FAKE_USER_TOKEN";
			ConfigManager.GetInstance().Save();
		}
		else if (go.name == "UICountryCode_Btn")
		{
			Debug.LogError("asdasdasdasdasdafzxczxc");
			// Asks the current activity to open its country code picker, then releases both Java
			// handles.
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			jo.Call("selectCountryCode", 0);
			jo.Dispose();
			jc.Dispose();
		}
		else if (go.name == "Account_Pact_Btn")
		{
			UIShowWebView page = (UIShowWebView)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIShowWebView);
			// The login window is hidden and set as the return target only when the web view
			// window came back from ShowWindow.
			if (page)
			{
				page.DoView("http://www.app-vendor.example/Privacy", "用户注册及使用APP隐私协议", ScreenOrientation.Portrait, false, true);
				page.SetReturnWindowId(WindowID.WindowID_Login);
				UIManager.GetInstance().HideWindow(WindowID.WindowID_Login);
			}
		}
	}

	private void RectPostMsg(JSONNode N)
	{
		// LoginSucc alone decides the outcome; the id and token are read first but stored only on
		// success, and the window switch waits for GetAccount's callback.
		bool LoginSucc = N["Data"]["LoginSucc"].AsBool;
		string accountId = (string)N["Data"]["AccountId"];
		string userToken = (string)N["Data"]["UserToken"];
		if (LoginSucc)
		{
			ConfigManager.GetInstance().obj.AccountId = accountId;
			ConfigManager.GetInstance().obj.UserToken = userToken;
			ConfigManager.GetInstance().obj.Phone = phone.text;
			ConfigManager.GetInstance().GetAccount(this, delegate
			{
				GlbUIControl.CurrentMenuIndex = 0;
				UIManager.GetInstance().HideWindow(WindowID.WindowID_Login);
				UIManager.GetInstance().ShowWindow(WindowID.WindowID_Home);
				UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMainMenu);
			}, true);
		}
		else
		{
			Assets.Scripts.UIModule.Toast instance = Assets.Scripts.UIModule.Toast.GetInstance("登录失败");
			instance.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280f);
		}
	}

	public override void OnUIShow()
	{
		// Each show wipes the stored config through ClearAll and empties both fields, so no
		// earlier account data stays in config.
		CanInvokeUpdateCheck = false;
		ConfigManager.GetInstance().ClearAll();
		phone.text = string.Empty;
		password.text = string.Empty;
	}
}
