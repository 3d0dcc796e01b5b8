/*
 * Bottom tab bar. Each tab button shares one handler that hides the current page and the current
 * tab's root window, switches GlbUIControl.CurrentMenuIndex by button name, then shows the new
 * root window and the menu again. On show, each tab's "_Selected" marker is refreshed. It also
 * runs a one-time guide overlay remembered in PlayerPrefs, and lifts the bar above Android's
 * navigation bar when Java reports that bar's height.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PriveRia;

// 底部主菜单（WindowID_UIMainMenu）：和各菜单的根窗体一起显示，页签切换根窗体；第一次使用时显示菜单引导
public class UIMainMenu : UIBaseWindow
{
    // 页签按钮，下标即 GlbUIControl.CurrentMenuIndex：0 首页，1 AR 游戏，2 AR 课程，3 活动
    private static readonly string[] TabNames =
    {
        "UIMainMenu_HomeBtn",
        "UIMainMenu_ARGameBtn",
        "UIMainMenu_ARBtn",
        "UIMainMenu_ActivityBtn"
    };

    // 引导只显示一次
    private const string GuideShownKey = "MainMenuGuideShown";

    private RectTransform bar;
    /// <summary>
    /// The bar's original Y, so that each navigation-bar callback offsets from this value instead
    /// of piling offsets up.
    /// </summary>
    private float barY;
    private GameObject guideMask;

    void Awake()
    {
        bar = GameUtility.FindDeepChild(gameObject, "UIMainMenu_Bar").GetComponent<RectTransform>();
        barY = bar.anchoredPosition.y;
        foreach (string tabName in TabNames)
        {
            // Every tab shares OnTabClick, which tells the tabs apart by GameObject name.
            BtnOnClick(tabName, OnTabClick);
        }
        // UIIndex 按名字 "GuideMask" 判断引导是否正在显示
        guideMask = BtnOnClick("GuideMask", OnGuideClick);
        GameUtility.FindDeepChild<Text>(guideMask, "UIMainMenu_GuideText").text = "点击底部菜单，切换首页、AR游戏、AR课程和活动";
        // The guide stays hidden until ShowMenuGuide is called.
        guideMask.SetActive(false);
    }

    public override void OnUIShow()
    {
        RefreshTabs();
    }

    #region 页签
    // 隐藏当前页面和当前页签的根窗体，打开点中的页签的根窗体
    private void OnTabClick(GameObject go)
    {
        UIManager manager = UIManager.GetInstance();
        UIBaseWindow current = manager.GetCurWindows();
        // The menu window itself is never hidden here.
        if (current != null && current != this)
        {
            manager.HideWindow(current.ID);
        }
        // This hides the previous tab's root window, using the index from before the change.
        manager.HideWindow(GlbUIControl.CurrentMenuWindowID);
        // The button name gives the new index. For example, "UIMainMenu_ARBtn" gives 2, and a name
        // not in TabNames gives -1.
        GlbUIControl.CurrentMenuIndex = Array.IndexOf(TabNames, go.name);
        manager.ShowWindow(GlbUIControl.CurrentMenuWindowID);
        // 菜单盖在新的根窗体上面
        manager.ShowWindow(WindowID.WindowID_UIMainMenu);
    }

    // 当前页签显示选中状态
    private void RefreshTabs()
    {
        for (int i = 0; i < TabNames.Length; i++)
        {
            GameObject tab = GameUtility.FindDeepChild(bar.gameObject, TabNames[i]).gameObject;
            // Only the tab whose index matches CurrentMenuIndex shows its "_Selected" child.
            GameUtility.FindDeepChild(tab, TabNames[i] + "_Selected").gameObject.SetActive(i == GlbUIControl.CurrentMenuIndex);
        }
    }
    #endregion

    #region 引导
    // 第一次使用时显示菜单引导，点一下关闭
    public void ShowMenuGuide()
    {
        // Only the key's presence counts, not its stored value.
        if (PlayerPrefs.HasKey(GuideShownKey))
        {
            return;
        }
        guideMask.SetActive(true);
    }

    private void OnGuideClick(GameObject go)
    {
        guideMask.SetActive(false);
        PlayerPrefs.SetString(GuideShownKey, "1");
        PlayerPrefs.Save();
    }
    #endregion

    // 安卓底部虚拟按键出现时（Java 回调，参数是按键栏高度的像素数），菜单栏上移让出位置
    public void updateBottomMianMenu(string navigationBarHeight)
    {
        // For example, if LogicWidth were 750 on a 1080-pixel-wide screen, a 108-pixel bar would
        // become 75 logical units.
        float height = (float)GameUtility.ToDouble(navigationBarHeight);
        float offset = height * GameUtility.LogicWidth / Screen.width;
        // The bar is placed relative to barY, so a height of "0" puts it back where it started.
        bar.anchoredPosition = new Vector2(bar.anchoredPosition.x, barY + offset);
    }
}
