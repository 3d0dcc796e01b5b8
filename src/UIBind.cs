/*
 * Binds the current infant account to an organization. It reads a code from the on-screen text and
 * posts it with the saved InfantId to the binding API. On success it stores the returned
 * organization in the saved config and moves on to another window. UIManagerBase.lastWindowID, the
 * window that opened this one, shapes the whole flow. It decides whether the back button shows and
 * whether a confirmation dialog comes first. It also picks the next window: settings if opened
 * from there, otherwise home plus the main menu.
 */
using UnityEngine;
using DG.Tweening;
using PriveRia;
using SimpleJSON;
using EasyAR;
using UnityEngine.UI;
using Assets.Scripts.UIModule;


public class UIBind : UIBaseWindow
{
    [HideInInspector]
    public GlobalControl glb_Control;
    public GameObject InformWindow;
    public Text bind_Text;
    public GameObject uibind_SkipBtn;
    public Text uibind_OKBtnText;
    /// <summary>
    /// Text found under the input field; EnterGame reads it for the request, and a successful reply
    /// overwrites it with the returned OrganId.
    /// </summary>
    private Text inputCode;

    private GameObject scrollView;

    [HideInInspector]
    public GlbUIControl glbui_Control;

    void Awake()
    {
        this.CanInvokeUpdateCheck = false;
        BtnOnClick("UIBind_OKBtn", OnClick);
        BtnOnClick("UIBind_BackBtn", OnClick);
        glb_Control = GameObject.Find("UIManager").GetComponent<GlobalControl>();
        glbui_Control = GameObject.Find("UIManager").GetComponent<GlbUIControl>();
        this.inputCode = GameUtility.FindDeepChild<Text>(this.gameObject, "UIBind_InputNum_Text");
        scrollView= GameUtility.FindDeepChild(gameObject, "UIBind_ScrollView").gameObject;
        // The scroll view is resized to the logical width and the helper's scroll height plus 200
        // each time Awake runs.
        scrollView.GetComponent<RectTransform>().sizeDelta = new Vector2(GameUtility.LogicWidth, GameUtility.GetScrollViewHeight() + 200);
    }

    void OnClick(GameObject go)
    {
        if (go.name == "UIBind_OKBtn")
        {
            // Only an exactly empty string is rejected here; any other text, including spaces, is
            // sent as the code.
            if (this.inputCode.text == string.Empty)
            {
                Toast to = Toast.GetInstance("请输入园所码！");
                to.DisplayUnityToast("Canvas", 1.5f, string.Empty);
                return;
            }
            // When opened from the side line, binding waits on a confirm dialog: cancel only
            // closes the box, and confirm closes it and then sends the request.
            if (UIManagerBase.lastWindowID == WindowID.WindowID_UISideLine)
            {
                UIManager.GetInstance().ShowMessageBox("您确定更换绑定园所吗?", "取消", (a) =>
                {
                    UIManager.GetInstance().CloseMessageBox();
                }, "确定", (a) =>
                  {
                      UIManager.GetInstance().CloseMessageBox();
                      EnterGame();
                      // The request runs as a coroutine, so these assignments happen before
                      // RectPostMsg receives the reply, whatever the result.
                      glb_Control.iskid = false;
                      GlbUIControl.CurrentMenuIndex = 3;
                  });
            }
            else
            {
                EnterGame();
                GlbUIControl.CurrentMenuIndex = 3;
            }
        }
        if (go.name == "UIBind_BackBtn")
        {
            // From settings, OnUIHide returns there; from anywhere else it only shows the
            // empty-code toast and the window stays open.
            OnUIHide();
        }
    }

    public override void OnUIShow()
    {
        this.CanInvokeUpdateCheck = false;
        GameObject btn = GameUtility.FindDeepChild(gameObject, "UIBind_BackBtn").gameObject;
        // The back button is visible only when settings opened this window.
        if (UIManagerBase.lastWindowID == WindowID.WindowID_UISetting)
        {
            btn.SetActive(true);
        }
        else
        {
            btn.SetActive(false);
        }
    }
    public override void OnUIHide()
    {
        if (UIManagerBase.lastWindowID == WindowID.WindowID_UISetting)
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_Bind);
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UISetting);
        }
        else
        {
            Toast to = Toast.GetInstance("请输入园所码！");
            to.DisplayUnityToast("Canvas", 1.5f, string.Empty);
        }
    }
    void EnterGame()
    {
        BindingOrgan data = new BindingOrgan();
        data.InfantId = ConfigManager.GetInstance().obj.InfantId;
        data.OrganCode = inputCode.text;
        // The reply is handled in RectPostMsg.
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_BindingOrgan, data, RectPostMsg, true));
    }

    void RectPostMsg(JSONNode N)
    {
        string result = (string)N["Message"];
        // Only "004" and "OK" are handled; any other Message value leaves the window and config
        // unchanged.
        if (result == "004")
        {
            UIManager.GetInstance().ShowMessageBox("园所码错误！");
            return;
        }
        else if (result == "OK")
        {
            string OrganId = (string)N["Data"]["OrganId"];
            string OrganName = (string)N["Data"]["OrganName"];
            inputCode.text = OrganId;
            Debug.Log("RectPostMsgOK:" + OrganId);
            // OrganId and OrganName are written together and then saved, so the stored config
            // holds both.
            ConfigManager.GetInstance().obj.OrganId = OrganId;
            ConfigManager.GetInstance().obj.OrganName = OrganName;
            ConfigManager.GetInstance().Save();
            // The same lastWindowID rule as OnUIHide decides where to go after a successful bind.
            if (UIManagerBase.lastWindowID == WindowID.WindowID_UISetting)
            {
                UIManager.GetInstance().HideWindow(WindowID.WindowID_Bind);
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_UISetting);
            }
            else
            {

                UIManager.GetInstance().HideWindow(WindowID.WindowID_Bind);
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Home);
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMainMenu);
            }
        }
    }


    void OnSwipe(SwipeGesture gesture)
    {
        Debug.Log(string.Format("SwipeGesture gesture detected at {0}. It was sent by {1}", gesture.Position, gesture.Recognizer.name));
        Vector2 move = gesture.Move;
        float velocity = gesture.Velocity;
        FingerGestures.SwipeDirection direction = gesture.Direction;
        Debug.Log("OnSwipe,move=" + move.ToString() + ",velocity=" + velocity + ",direction=" + direction.ToString());
        // A right swipe closes the window only when it was opened from settings; other directions
        // and origins are ignored.
        if (direction == FingerGestures.SwipeDirection.Right)
        {
            if (UIManagerBase.lastWindowID == WindowID.WindowID_UISetting)
            {
                UIManager.GetInstance().HideWindow(WindowID.WindowID_Bind);
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_UISetting);
            }
        }
    }
}
