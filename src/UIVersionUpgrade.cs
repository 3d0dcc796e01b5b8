/*
 * Upgrade prompt. Awake binds the upgrade and cancel buttons to callbacks that SetInfo later
 * supplies. The prompt never closes itself, and it turns off the update check for this window when
 * shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PriveRia;

// 版本升级提示（WindowID_UIVersionUpgrade），由 UIManager.ShowVersionUpgrade 打开，调用方自己关闭
public class UIVersionUpgrade : UIBaseWindow
{
    private Text title;
    private Text message;
    private Text upgradeText;
    private GameObject cancelBtn;
    private Action onUpgrade;
    private Action onCancel;

    void Awake()
    {
        title = GameUtility.FindDeepChild<Text>(gameObject, "UIVersionUpgrade_Title");
        message = GameUtility.FindDeepChild<Text>(gameObject, "UIVersionUpgrade_Msg");
        // BtnOnClick returns the button object, and its label child is looked up under it. Both
        // handlers read onUpgrade and onCancel when clicked, so SetInfo can replace them.
        upgradeText = GameUtility.FindDeepChild<Text>(BtnOnClick("UIVersionUpgrade_OKBtn", go => onUpgrade()), "UIVersionUpgrade_OKBtn_Text");
        cancelBtn = BtnOnClick("UIVersionUpgrade_CancelBtn", go => onCancel());
    }

    // showCancel 为 false 时是强制更新
    public void SetInfo(string titleText, string msg, string btnText, Action upgrade, bool showCancel, Action cancel)
    {
        title.text = titleText;
        message.text = msg;
        upgradeText.text = btnText;
        // Hiding cancel leaves upgrade as the only choice.
        cancelBtn.SetActive(showCancel);
        onUpgrade = upgrade;
        onCancel = cancel;
    }

    public override void OnUIShow()
    {
        // This stops another upgrade check from firing while this prompt is up, and this class
        // never turns the flag back on.
        CanInvokeUpdateCheck = false;
    }
}
