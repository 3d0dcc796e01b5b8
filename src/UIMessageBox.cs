/*
 * Message box with either a single OK button or a left/right pair. Awake binds each button once to
 * a handler that reads onOk, onLeft or onRight when clicked. SetMessage chooses which buttons
 * show, sets their labels and refills those fields. Any button press closes the box first and then
 * runs its callback.
 */
using UnityEngine;
using UnityEngine.UI;
using PriveRia;

// 提示框（WindowID_MessageBox），由 UIManager.ShowMessageBox 打开：一个按钮或左右两个按钮
public class UIMessageBox : UIBaseWindow
{
    private Text message;
    private GameObject okBtn;
    private GameObject leftBtn;
    private GameObject rightBtn;
    private GameObject closeBtn;
    private BtnHandler onOk;
    private BtnHandler onLeft;
    private BtnHandler onRight;

    void Awake()
    {
        message = GameUtility.FindDeepChild<Text>(gameObject, "UIMessageBox_Text");
        // The lambdas read the fields at click time, so every SetMessage can change the callbacks
        // without rebinding.
        okBtn = BtnOnClick("UIMessageBox_OKBtn", go => OnButton(go, onOk));
        leftBtn = BtnOnClick("UIMessageBox_LeftBtn", go => OnButton(go, onLeft));
        rightBtn = BtnOnClick("UIMessageBox_RightBtn", go => OnButton(go, onRight));
        closeBtn = BtnOnClick("UIMessageBox_CloseBtn", go => UIManager.GetInstance().CloseMessageBox());
    }

    // rightText 为空时只有一个按钮
    public void SetMessage(string text, string leftText, BtnHandler left, string rightText, BtnHandler right, bool showClose)
    {
        // Only null gives one button. An empty rightText still shows the pair.
        bool two = rightText != null;
        message.text = text;
        okBtn.SetActive(!two);
        leftBtn.SetActive(two);
        rightBtn.SetActive(two);
        closeBtn.SetActive(showClose);
        // In single-button mode, the left callback becomes the OK button's callback.
        onOk = two ? null : left;
        onLeft = two ? left : null;
        onRight = right;
        SetLabel(two ? leftBtn : okBtn, leftText);
        // The right label is set even when hidden, and null becomes empty text.
        SetLabel(rightBtn, rightText);
    }

    private static void SetLabel(GameObject btn, string text)
    {
        // Each button's label is its child named "<button name>_Text".
        GameUtility.FindDeepChild<Text>(btn, btn.name + "_Text").text = text ?? string.Empty;
    }

    // 点击后关闭提示框，再回调
    private void OnButton(GameObject go, BtnHandler handler)
    {
        // The box closes even when handler is null.
        UIManager.GetInstance().CloseMessageBox();
        if (handler != null)
        {
            handler(go);
        }
    }
}
