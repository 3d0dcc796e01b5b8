/*
 * Base class for the app's windows. It holds the window's show/hide animation, its WindowData, a
 * toast path prefix, the update-check flag and the WindowID it was opened with. Subclasses bind
 * named child buttons and toggles to callbacks through the helpers here. OnUIShow is an empty
 * hook, and the default OnUIHide hides the window through UIManager by its ID, so ID has to be set
 * before a back action reaches it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PriveRia
{
    // 窗体基类：UIManager 从 "UIPrefab/<类名>" 实例化窗体并挂上本脚本
    public class UIBaseWindow : MonoBehaviour
    {
        // 显示/隐藏动画
        public WindowChangeAnimation UIanimation { get; set; }

        // 窗体核心数据（Fixed 窗体不随 HideAllShownWindow 隐藏）
        public WindowData windowData = new WindowData();

        // 提示框资源路径前缀
        public string toastPath = string.Empty;

        // 当前窗体是否允许安卓升级检查
        public bool CanInvokeUpdateCheck { get; set; } = true;

        // UIManager 打开本窗体时使用的 ID
        public WindowID ID { get; set; }

        /// <summary>
        /// The parameterless constructor chains to the other one with WindowChangeAnimation.None.
        /// </summary>
        public UIBaseWindow()
            : this(WindowChangeAnimation.None)
        {
        }

        public UIBaseWindow(WindowChangeAnimation animation)
        {
            UIanimation = animation;
        }

        #region 按钮
        // 已绑定的按钮和它的回调
        private readonly Dictionary<GameObject, BtnHandler> btnHandlers = new Dictionary<GameObject, BtnHandler>();

        // 找到窗体下名为 childName 的按钮，点击时回调 onClick
        public GameObject BtnOnClick(string childName, BtnHandler onClick)
        {
            Transform child = GameUtility.FindDeepChild(gameObject, childName);
            if (child == null)
            {
                Debug.LogError(name + " 找不到按钮 " + childName);
                return null;
            }
            GameObject go = child.gameObject;
            // 再次绑定同一按钮时替换原来的回调
            if (!btnHandlers.ContainsKey(go))
            {
                // The listener is added only the first time a button is bound, and it reads
                // btnHandlers[go] when the click happens. Rebinding therefore swaps the callback
                // without stacking listeners.
                child.GetComponent<Button>().onClick.AddListener(() => btnHandlers[go](go));
            }
            btnHandlers[go] = onClick;
            return go;
        }

        /// <summary>
        /// Unlike BtnOnClick, each call adds one more listener. The callback fires on every value
        /// change, on or off, and the isOn value is ignored. A missing toggle returns null and
        /// nothing is bound.
        /// </summary>
        public Toggle ToggleOnClick(string childName, BtnHandler onClick)
        {
            Toggle toggle = GameUtility.FindDeepChild<Toggle>(gameObject, childName);
            if (toggle != null)
            {
                toggle.onValueChanged.AddListener(isOn => onClick(toggle.gameObject));
            }
            return toggle;
        }
        #endregion

        #region 窗体事件
        // 窗体显示时由 UIManager 调用
        public virtual void OnUIShow()
        {
        }

        // 返回：默认隐藏本窗体
        public virtual void OnUIHide()
        {
            // This relies on ID, so a window whose ID was never set hides whatever WindowID's
            // default value maps to.
            UIManager.GetInstance().HideWindow(ID);
        }
        #endregion
    }
}
