/*
 * Prompt shown when there is a free course to claim. The receive button hides this prompt, home
 * and the main menu, then opens the receive-course window. The close button only hides the prompt.
 */
using UnityEngine;
using UnityEngine.UI;
using PriveRia;

// 领取课程提示（WindowID_UIReceiveCourseTips）：首页发现还没领取免费课程时弹出，去领取或关闭
public class UIReceiveCourseTips : UIBaseWindow
{
    void Awake()
    {
        GameUtility.FindDeepChild<Text>(gameObject, "UIReceiveCourseTips_Text").text = "您有免费课程可以领取";
        BtnOnClick("UIReceiveCourseTips_ReceiveBtn", OnClick);
        BtnOnClick("UIReceiveCourseTips_CloseBtn", OnClick);
    }

    private void OnClick(GameObject go)
    {
        if (go.name == "UIReceiveCourseTips_ReceiveBtn")
        {
            // 领取页返回时重新打开首页和主菜单
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIReceiveCourseTips);
            // Home and the menu are hidden before the receive window opens, so it shows alone.
            UIManager.GetInstance().HideWindow(WindowID.WindowID_Home);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu);
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIReceiveCourse);
        }
        else if (go.name == "UIReceiveCourseTips_CloseBtn")
        {
            // The base OnUIHide hides only this prompt, so home stays as it was.
            OnUIHide();
        }
    }
}
