/*
 * Holds the selected bottom-menu index in a static property and maps it to the window to show, so
 * every instance shares it.
 */
using UnityEngine;

namespace PriveRia
{
    // 底部主菜单的导航状态（挂在 "UIManager" 上）
    public class GlbUIControl : MonoBehaviour
    {
        // 当前选中的底部菜单：0 首页，1 AR 游戏，2 AR，3 活动
        public static int CurrentMenuIndex { get; set; }

        // 当前底部菜单对应的窗体
        public static WindowID CurrentMenuWindowID
        {
            get
            {
                // Any index other than 1, 2 or 3, negatives included, falls back to the home
                // window.
                switch (CurrentMenuIndex)
                {
                    case 1:
                        return WindowID.WindowID_UIARGameMenu;
                    case 2:
                        return WindowID.WindowID_AR;
                    case 3:
                        return WindowID.WindowID_UIActivityList;
                    default:
                        return WindowID.WindowID_Home;
                }
            }
        }

        // 安卓虚拟按键高度
        public static float VirtualButtonHeight
        {
            // Read afresh on each get through an Android call; other platforms give 0.
            get { return GameUtility.GetAndroidHeight(); }
        }
    }
}
