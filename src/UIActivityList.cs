/*
 * Root window of the Activity tab. It sets its title once and records tab index 3 when shown.
 */
using UnityEngine;
using UnityEngine.UI;
using PriveRia;

// 活动（WindowID_UIActivityList）：主菜单第 4 个页签的根窗体
public class UIActivityList : UIBaseWindow
{
    void Awake()
    {
        GameUtility.FindDeepChild<Text>(gameObject, "UIActivityList_Title").text = "活动";
    }

    public override void OnUIShow()
    {
        // Index 3 is the Activity tab in UIMainMenu.TabNames.
        GlbUIControl.CurrentMenuIndex = 3;
    }
}
