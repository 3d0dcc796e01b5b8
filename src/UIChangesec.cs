/*
 * Changes the account password. Confirm checks that all three fields are filled and that the two
 * new entries match. It then sends the saved phone number with the old and new passwords run
 * through HTTPClient.GetSHA1. RectChangePassword stores the returned account id and token, and on
 * success a dialog sends the user to the login window. The back button and a right swipe return to
 * the settings window.
 */
using System;
using UnityEngine;
using DG.Tweening;
using PriveRia;
using SimpleJSON;
using UnityEngine.UI;
using Assets.Scripts.UIModule;

public class UIChangesec : UIBaseWindow
{
    public InputField originalSec;
    public InputField newSec;
    public InputField newSecAgain;

    void Awake()
    {
        this.CanInvokeUpdateCheck = false;
        BtnOnClick("UIChangeSec_Confirm", OnClick);
        BtnOnClick("UIChangesec_BackBtn", OnClick);
        originalSec = GameUtility.FindDeepChild<InputField>(gameObject, "UIChangesec_OriginalSec");
        newSec = GameUtility.FindDeepChild<InputField>(gameObject, "UIChangesec_NewSec");
        newSecAgain = GameUtility.FindDeepChild<InputField>(gameObject, "UIChangesec_NewSecAgain");
    }

    void Start()
    {
    }

    void Update()
    {
    }


    void OnClick(GameObject go)
    {
        if (go.name == "UIChangeSec_Confirm")
        {
            // The checks run in field order, and the first empty field shows its own toast and
            // stops, so only one message appears per click.
            if (string.IsNullOrEmpty(originalSec.text))
            {
                Toast to = Toast.GetInstance("请输入原密码！");
                to.DisplayUnityToast("Canvas", 1.5f, string.Empty);
                return;
            }

            if (string.IsNullOrEmpty(newSec.text))
            {
                Toast to = Toast.GetInstance("请输入新密码！");
                to.DisplayUnityToast("Canvas", 1.5f, string.Empty);
                return;
            }

            if (string.IsNullOrEmpty(newSecAgain.text))
            {
                Toast to = Toast.GetInstance("请再一次输入新密码！");
                to.DisplayUnityToast("Canvas", 1.5f, string.Empty);
                return;
            }
            // Any difference between the two new entries stops here before any request is sent.
            if (newSec.text.CompareTo(newSecAgain.text) != 0)
            {
                Toast to = Toast.GetInstance("您两次输入的密码不一致！");
                to.DisplayUnityToast("Canvas", 1.5f, string.Empty);
                return;
            }

            ChangePassword data = new ChangePassword();
            data.Phone = ConfigManager.GetInstance().obj.Phone;
            // The request carries the GetSHA1 results of both passwords, not the typed text.
            data.Password = HTTPClient.GetSHA1(originalSec.text);
            data.NewPassword = HTTPClient.GetSHA1(newSec.text);
            StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_ChangePassword, data, RectChangePassword, false));
        }
        else if (go.name == "UIChangesec_BackBtn")
        {
            OnUIHide();
        }
    }

    void changeSecSuccess()
    {
        // The dialog's only button closes it, hides both settings and this window, and opens
        // login.
        UIManager.GetInstance().ShowMessageBox("密码更改成功，请重新登录！", "确定", (a) =>
        {
            UIManager.GetInstance().CloseMessageBox();
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UISetting);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_Changesec);
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Login);
        }, false);
    }

    void RectChangePassword(JSONNode N)
    {
        // Success depends only on Data.CheckCodeSucc; AccountId and UserToken are read either way
        // but saved only when it is true.
        bool CheckCodeSucc = N["Data"]["CheckCodeSucc"].AsBool;
        string AccountId = (string)N["Data"]["AccountId"];
        string UserToken = (string)N["Data"]["UserToken"];
        Debug.Log("RectPostMsgOK:" + AccountId);
        if (CheckCodeSucc)
        {
            ConfigManager.GetInstance().obj.AccountId = AccountId;
            ConfigManager.GetInstance().obj.UserToken = UserToken;
            ConfigManager.GetInstance().Save();
            changeSecSuccess();
        }
        else
        {
            UIManager.GetInstance().ShowMessageBox("修改失败！");
            return;
        }
    }
    public override void OnUIShow()
    {

    }
    public override void OnUIHide()
    {
        // Leaving always returns to settings, since this window is only reached from there in the
        // shown code.
        UIManager.GetInstance().HideWindow(WindowID.WindowID_Changesec);
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_UISetting);
    }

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
}
