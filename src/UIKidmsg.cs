/*
 * Edits a child's profile: name, nickname, birthday, gender, avatar and organisation code. Init
 * fills the widgets from the ConfigManager config object. The date, photo and gender pickers are
 * native Android calls, and a chosen date comes back through DateCallback into the static
 * selectedDate and changeSelectedDate pair, which Update applies to the label. Saving posts an
 * EditInfant request, and RectEditMsg copies the widget values back into the config only when the
 * reply is OK. The organisation popup and the avatar upload each send their own request and
 * persist their own results.
 */
using DG.Tweening;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PriveRia;
public class UIKidmsg : UIBaseWindow
{
	/// <summary>
	/// Static, so the value survives between instances of this window; it is also the starting date
	/// handed to the native picker.
	/// </summary>
	public static DateTime selectedDate = DateTime.Now;

	/// <summary>
	/// Raised by DateCallback and cleared by Update once the label shows selectedDate.
	/// </summary>
	public static bool changeSelectedDate = false;

	public Image man_Img;

	public Image women_Img;

	public GameObject brithday_Panel;

	[HideInInspector]
	private InputField inputName;

	private InputField inputNick;

	private InputField organCode;

	public Text inputBirthday;

	public Text textSex;

	public Text infantPlaceholder;

	private GameObject scrollView;

	public RawImage userIcon;

	public Text organName;

	private string gender;

	/// <summary>
	/// Form fields for the avatar upload; UploadAvatarCallBack replaces the list each time, and
	/// LoadUploadAvatarFile adds one File entry holding the image bytes.
	/// </summary>
	private List<KeyValuePair<string, object>> postImage = new List<KeyValuePair<string, object>>();

	public UIKidmsg() : base(WindowChangeAnimation.Show)
	{
	}

	private void Awake()
	{
		inputBirthday = GameUtility.FindDeepChild<Text>(base.gameObject, "UIKidmsg_btnBirthday_Placeholder");
		userIcon = GameUtility.FindDeepChild<RawImage>(base.gameObject, "UIKidmsg_UserIcon");
		inputName = GameUtility.FindDeepChild(base.gameObject, "UIKidmsg_InputName").GetComponent<InputField>();
		inputNick = GameUtility.FindDeepChild(base.gameObject, "UIKidmsg_InputNickname").GetComponent<InputField>();
		organCode = GameUtility.FindDeepChild(base.gameObject, "UIKidmsg_OrganCode").GetComponent<InputField>();
		organName = GameUtility.FindDeepChild(base.gameObject, "UIKidmsg_OrganName_Text").GetComponent<Text>();
		textSex = GameUtility.FindDeepChild(base.gameObject, "Text_sex").GetComponent<Text>();
		infantPlaceholder = GameUtility.FindDeepChild(base.gameObject, "infant_placeholder").GetComponent<Text>();
		// The code field stays hidden; the code changes only through the popup built in
		// InitEditOrganPop, and organCode still carries the value into the save request.
		organCode.gameObject.SetActive(false);
		// All five buttons share OnClick, which tells them apart by GameObject name.
		BtnOnClick("UIKidmsg_OKBtn", OnClick);
		BtnOnClick("UIKidmsg_BackBtn", OnClick);
		BtnOnClick("UIKidmsg_btnBirthday", OnClick);
		BtnOnClick("UIKidmsg_ChangeIcon", OnClick);
		BtnOnClick("UIKidmsg_InfantSex", OnClick);
	}

	private void Start()
	{
		Init();
	}

	private void Update()
	{
		// Applies a date picked in the native dialog on the next frame, then clears the flag so
		// the label is written once per pick.
		if (changeSelectedDate)
		{
			inputBirthday.text = selectedDate.ToString("yyyy-MM-dd");
			changeSelectedDate = false;
		}
	}

	private void Init()
	{
		ConfigManager.ConfigObj obj = ConfigManager.GetInstance().obj;
		string avatar = obj.KidAvatar;
		setUserIcon(avatar);
		// An empty stored birthday is replaced by the select-birthday prompt text, and both later
		// checks compare against that same text, so selectedDate keeps its previous value when
		// nothing is stored.
		string birthday = (!string.IsNullOrEmpty(obj.KidBirthday)) ? obj.KidBirthday : "请选择生日";
		if (birthday != "请选择生日")
		{
			// A stored birthday is parsed and shown again as yyyy-MM-dd; e.g. a value that parses
			// to 5 March 2019 shows as 2019-03-05.
			selectedDate = DateTime.Parse(birthday);
		}
		inputBirthday.text = (birthday != "请选择生日") ? selectedDate.ToString("yyyy-MM-dd") : birthday;
		inputName.text = obj.KidName;
		inputNick.text = obj.NickName;
		organCode.text = obj.OrganCode;
		organName.text = obj.OrganName;
		InitEditOrganPop(obj.OrganName);
		// Gender value 1 or 2 sets the label and clears the placeholder; any other value leaves
		// both unchanged, so the empty-label check in OnClick asks the user to choose.
		int infantSex = obj.KidGenderValue;
		if (infantSex == 1)
		{
			textSex.text = "男";
			infantPlaceholder.text = string.Empty;
		}
		else if (infantSex == 2)
		{
			textSex.text = "女";
			infantPlaceholder.text = string.Empty;
		}
	}

	/// <summary>
	/// Looks up the popup widgets once and wires its four handlers, whose lambdas capture these
	/// locals; Init calls it once, and the listeners are added rather than replaced.
	/// </summary>
	private void InitEditOrganPop(string organNameStr)
	{
		Button editOrganBtn = GameUtility.FindDeepChild<Button>(base.gameObject, "UIKidmsg_OrganCodeName");
		GameObject popObject = GameUtility.FindDeepChild(base.gameObject, "UIEditOrganPop").gameObject;
		Text popOrganNameText = GameUtility.FindDeepChild<Text>(popObject, "UIKidmsg_Pop_OrganName_Text");
		InputField popOrganCode = GameUtility.FindDeepChild<InputField>(popObject, "UIKidmsg_Pop_OrganCode");
		Text popErrorMsg = GameUtility.FindDeepChild<Text>(popObject, "UIKidmsg_Pop_Msg");
		Button popOkBtn = GameUtility.FindDeepChild<Button>(popObject, "UIKidmsg_Pop_Btns_RightBtn");
		Button popCancelBtn = GameUtility.FindDeepChild<Button>(popObject, "UIKidmsg_Pop_Btns_LeftBtn");
		popOrganNameText.text = organNameStr;
		// Editing the code clears any earlier error message.
		popOrganCode.onEndEdit.AddListener(delegate
		{
			if (!string.IsNullOrEmpty(popErrorMsg.text))
			{
				popErrorMsg.text = string.Empty;
			}
		});
		editOrganBtn.onClick.AddListener(delegate
		{
			// Opening the popup makes only the native edit box named UIKidmsg_Pop_OrganCode
			// visible and hides every other NativeEditBox; FindObjectsOfTypeAll also returns
			// inactive instances.
			UnityEngine.Object[] array = Resources.FindObjectsOfTypeAll(typeof(NativeEditBox));
			if (array != null && array.Length > 0)
			{
				foreach (UnityEngine.Object obj in array)
				{
					NativeEditBox neb = obj as NativeEditBox;
					if (neb)
					{
						if (neb.name == "UIKidmsg_Pop_OrganCode")
						{
							neb.SetVisible(true);
						}
						else
						{
							neb.SetVisible(false);
						}
					}
				}
			}
			popObject.SetActive(true);
		});
		popOkBtn.onClick.AddListener(delegate
		{
			// A blank or whitespace-only code shows the error text and sends nothing.
			string text = popOrganCode.text.Trim();
			if (string.IsNullOrEmpty(text))
			{
				popErrorMsg.text = "请输入正确的园所码";
				return;
			}
			BindingOrgan bo = new BindingOrgan();
			bo.InfantId = ConfigManager.GetInstance().obj.InfantId;
			bo.OrganCode = text;
			StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_BindingOrgan, bo, delegate(JSONNode N)
			{
				int returnCode = N["ReturnCode"].AsInt;
				// Only a success ReturnCode changes anything; any other code leaves the popup open
				// and shows no message.
				if (returnCode == (int)EM_ReturnCode.HTTPApiCode_Success)
				{
					// The reply's OrganId and OrganName plus the entered code go into both the
					// widgets and the saved config; then the popup closes and the edit-box
					// visibility set on opening is reversed.
					string organId = (string)N["Data"]["OrganId"];
					string newOrganName = (string)N["Data"]["OrganName"];
					organCode.text = text;
					this.organName.text = newOrganName;
					ConfigManager.GetInstance().obj.OrganId = organId;
					ConfigManager.GetInstance().obj.OrganCode = text;
					ConfigManager.GetInstance().obj.OrganName = newOrganName;
					ConfigManager.GetInstance().Save();
					popObject.SetActive(false);
					UnityEngine.Object[] array = Resources.FindObjectsOfTypeAll(typeof(NativeEditBox));
					if (array != null && array.Length > 0)
					{
						foreach (UnityEngine.Object obj in array)
						{
							NativeEditBox neb2 = obj as NativeEditBox;
							if (neb2)
							{
								if (neb2.name == "UIKidmsg_Pop_OrganCode")
								{
									neb2.SetVisible(false);
								}
								else
								{
									neb2.SetVisible(true);
								}
							}
						}
					}
				}
			}, true, string.Empty, null, API_VER.VER_11));
		});
		// Cancel closes the popup and restores the edit boxes the same way a successful bind does,
		// without sending anything.
		popCancelBtn.onClick.AddListener(delegate
		{
			popObject.SetActive(false);
			UnityEngine.Object[] array = Resources.FindObjectsOfTypeAll(typeof(NativeEditBox));
			if (array != null && array.Length > 0)
			{
				foreach (UnityEngine.Object obj in array)
				{
					NativeEditBox neb = obj as NativeEditBox;
					if (neb)
					{
						if (neb.name == "UIKidmsg_Pop_OrganCode")
						{
							neb.SetVisible(false);
						}
						else
						{
							neb.SetVisible(true);
						}
					}
				}
			}
		});
	}

	/// <summary>
	/// Dispatches by the clicked GameObject name. The OK branch validates name, nickname, birthday
	/// and gender in that order and stops with a toast at the first failure.
	/// </summary>
	private void OnClick(GameObject go)
	{
		if (go.name == "UIKidmsg_OKBtn")
		{
			if (inputName.text == string.Empty)
			{
				Assets.Scripts.UIModule.Toast instance = Assets.Scripts.UIModule.Toast.GetInstance("请输入孩子姓名！");
				instance.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280f);
				return;
			}
			if (inputNick.text == string.Empty)
			{
				Assets.Scripts.UIModule.Toast instance2 = Assets.Scripts.UIModule.Toast.GetInstance("请输入孩子昵称！");
				instance2.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280f);
				return;
			}
			// The prompt text is shorter than 8 characters while a date in yyyy-MM-dd has 10, so
			// this length test is what rejects an unset birthday.
			if (inputBirthday.text.Length < 8)
			{
				Assets.Scripts.UIModule.Toast instance3 = Assets.Scripts.UIModule.Toast.GetInstance("请选择出生日期！");
				instance3.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280f);
				return;
			}
			if (textSex.text == string.Empty)
			{
				Assets.Scripts.UIModule.Toast instance4 = Assets.Scripts.UIModule.Toast.GetInstance("请选择孩子性别！");
				instance4.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280f);
				return;
			}
			EditInfant ei = new EditInfant();
			ei.Name = inputName.text;
			ei.NickName = inputNick.text;
			// The male label maps to 1 and any other label to 2, the same values Init reads from
			// KidGenderValue.
			ei.Gender = (textSex.text == "男") ? "1" : "2";
			ei.Birth = inputBirthday.text;
			ei.OrganCode = organCode.text.Trim();
			// Province, City and District are always sent as 1. The avatar sent is the one in
			// config, which RecvUploadAvatart updates after an upload.
			ei.Province = "1";
			ei.City = "1";
			ei.District = "1";
			ei.InfantId = ConfigManager.GetInstance().obj.InfantId;
			ei.Avatar = ConfigManager.GetInstance().obj.KidAvatar;
			// The reply goes to RectEditMsg; the config stays untouched until it reports OK.
			StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_EditInfant, ei, RectEditMsg, true, string.Empty, null, API_VER.VER_11));
		}
		else if (go.name == "UIKidmsg_BackBtn")
		{
			OnUIHide();
		}
		else if (go.name == "UIKidmsg_btnBirthday")
		{
			// The date picker opens only on Android; on other platforms this button does nothing.
			if (Application.platform == RuntimePlatform.Android)
			{
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
				jo.Call("runOnUiThread", new AndroidJavaRunnable(delegate
				{
					// Android months run 0 to 11, so the month is lowered by one here and raised
					// again in DateCallback; e.g. March goes out as 2 and comes back as 3. The
					// dialog is built on the activity's UI thread through runOnUiThread.
					AndroidJavaObject obj = new AndroidJavaObject("android.app.DatePickerDialog", jo, 3, new DateCallback(), selectedDate.Year, selectedDate.Month - 1, selectedDate.Day);
					obj.Call("show");
				}));
			}
		}
		else if (go.name == "UIKidmsg_ChangeIcon")
		{
			// Avatar change and gender choice are handed to methods on the current activity; each
			// call is skipped when no activity is returned.
			AndroidJavaClass jc2 = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo2 = jc2.GetStatic<AndroidJavaObject>("currentActivity");
			if (jo2 != null)
			{
				jo2.Call("TakePhoto", "1,editUserIcon");
			}
		}
		else if (go.name == "UIKidmsg_InfantSex")
		{
			AndroidJavaClass jc3 = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo3 = jc3.GetStatic<AndroidJavaObject>("currentActivity");
			if (jo3 != null)
			{
				jo3.Call("SelectSex");
			}
		}
	}

	public override void OnUIShow()
	{
		// Rewrites the birthday label from the static selectedDate, so reopening shows the last
		// picked or parsed date. If neither ever happened, it is the date captured when the class
		// was first used.
		inputBirthday.text = selectedDate.ToString("yyyy-MM-dd");
		CanInvokeUpdateCheck = false;
	}

	private void RectEditMsg(JSONNode N)
	{
		// On a Message of OK, copies the form into the config and derives KidGenderValue (female
		// label gives 2, anything else 1). It then saves and shows a box whose confirm closes the
		// window. Any other message shows a failure toast.
		string message = (string)N["Message"];
		if (message == "OK")
		{
			Debug.Log("RectEditMsgOK:");
			gender = textSex.text;
			ConfigManager.GetInstance().obj.KidName = inputName.text;
			ConfigManager.GetInstance().obj.NickName = inputNick.text;
			ConfigManager.GetInstance().obj.KidBirthday = inputBirthday.text;
			ConfigManager.GetInstance().obj.KidGender = gender;
			ConfigManager.GetInstance().obj.KidGenderValue = (gender == "女") ? 2 : 1;
			ConfigManager.GetInstance().obj.OrganCode = organCode.text;
			ConfigManager.GetInstance().Save();
			UIManager.GetInstance().ShowMessageBox("保存资料成功", "确定", delegate
			{
				OnUIHide();
			}, false);
		}
		else
		{
			Assets.Scripts.UIModule.Toast instance = Assets.Scripts.UIModule.Toast.GetInstance("修改失败");
			instance.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280f);
		}
	}

	/// <summary>
	/// Resets the upload fields and waits for the file load to finish. It sends the upload only if
	/// image bytes were read, so an empty path or a load error ends it silently.
	/// </summary>
	public IEnumerator UploadAvatarCallBack(string path)
	{
		postImage = new List<KeyValuePair<string, object>>();
		yield return StartCoroutine(LoadUploadAvatarFile(path));
		if (postImage.Count == 0)
		{
			yield break;
		}
		StartCoroutine(HTTPClient.GetInstance().SendMessageByDic(HTTPApiID.HTTPApiID_UploadAvatart, postImage, RecvUploadAvatart, true, ".jpg", null, "1.0"));
	}

	private IEnumerator LoadUploadAvatarFile(string uploadPath)
	{
		if (!string.IsNullOrEmpty(uploadPath))
		{
			// The local path becomes a file URL so WWW can read it; an error is only logged and
			// leaves postImage empty.
			uploadPath = "file:///" + uploadPath;
			WWW www = new WWW(uploadPath);
			yield return www;
			if (www.error != null)
			{
				Debug.Log("LoadFile Error:" + www.error);
			}
			else if (www.isDone)
			{
				postImage.Add(new KeyValuePair<string, object>("File", www.bytes));
			}
			www.Dispose();
		}
	}

	private void RecvUploadAvatart(JSONNode N)
	{
		// On OK the returned file URL becomes the saved avatar and is displayed at once; any other
		// message changes nothing.
		string code = (string)N["Message"];
		if (code == "OK")
		{
			string avatarUrl = (string)N["Data"]["FileUrl"];
			ConfigManager.GetInstance().obj.KidAvatar = avatarUrl;
			ConfigManager.GetInstance().Save();
			setUserIcon(avatarUrl);
		}
	}

	public void setUserIcon(string thumb)
	{
		if (string.IsNullOrEmpty(thumb))
		{
			// An empty URL falls back to a default avatar on the server: the women's image for
			// gender value 2, the men's image otherwise, including when no gender is set.
			thumb = ((ConfigManager.GetInstance().obj.KidGenderValue != 2) ? (HTTPClient.GetInstance().Url + "Static/DefaultAvatar/avatar_men.png") : (HTTPClient.GetInstance().Url + "Static/DefaultAvatar/avatar_women.png"));
		}
		// The texture arrives asynchronously in RectUserIconTexture.
		StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(thumb, RectUserIconTexture, null, true, "tmp_images", "my_avatar_", 72));
	}

	private void RectUserIconTexture(Texture2D tex)
	{
		// A failed download or a destroyed icon leaves the current texture in place.
		if (tex != null && userIcon != null)
		{
			userIcon.texture = tex;
		}
	}

	public override void OnUIHide()
	{
		// Closes any open message box first, such as the one from a successful save, then swaps
		// this window for the side line window.
		if (GameObject.Find("UIMessageBox(Clone)"))
		{
			UIManager.GetInstance().HideWindow(WindowID.WindowID_MessageBox);
		}
		UIManager.GetInstance().HideWindow(WindowID.WindowID_Kidmsg);
		UIManager.GetInstance().ShowWindow(WindowID.WindowID_UISideLine);
	}

	private void OnSwipe(SwipeGesture gesture)
	{
		FingerGestures.SwipeDirection direction = gesture.Direction;
		// A right swipe closes the window the same way the back button does.
		if (direction == FingerGestures.SwipeDirection.Right)
		{
			OnUIHide();
		}
	}

	/// <summary>
	/// Java listener proxy for the date dialog. It only records the picked date in the static
	/// fields and raises the flag, leaving the label change to Update.
	/// </summary>
	private class DateCallback : AndroidJavaProxy
	{
		public DateCallback() : base("android.app.DatePickerDialog$OnDateSetListener")
		{
		}

		private void onDateSet(AndroidJavaObject view, int year, int monthOfYear, int dayOfMonth)
		{
			selectedDate = new DateTime(year, monthOfYear + 1, dayOfMonth);
			changeSelectedDate = true;
		}
	}
}
