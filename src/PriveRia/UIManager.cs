/*
 * Finds or attaches the UIManager component on the scene object named UIManager, then opens,
 * closes and looks up windows by WindowID. ShowWindow maps an id to a window class and builds that
 * class's prefab from Resources under a root made on demand below Canvas. It caches the window in
 * windows and brings it to the front. Most Normal windows also move to the end of shownOrder, and
 * the previous top is saved in the shared static lastWindowID. HideWindow destroys the window and
 * drops its cache entry, so the next ShowWindow builds it afresh, while shownOrder keeps the id.
 * The message box, floating tip and upgrade helpers each show their window through ShowWindow and
 * then fill it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PriveRia
{
    // 窗体管理：挂在场景物体 "UIManager" 上，窗体放在 Canvas/UINormalWindowRoot 下
    public class UIManager : UIManagerBase
    {
        private static UIManager instance;

        // 已加载的窗体（隐藏的也在）
        private readonly Dictionary<WindowID, UIBaseWindow> windows = new Dictionary<WindowID, UIBaseWindow>();

        // 普通窗体按打开先后排列，最后一个是当前窗体
        private readonly List<WindowID> shownOrder = new List<WindowID>();

        private Transform normalRoot;

        // 当前选中课程的 ID
        public int getId { get; set; }

        public static UIManager GetInstance()
        {
            if (instance == null)
            {
                // Precondition: an active object named UIManager must be in the scene, as
                // GameObject.Find skips inactive objects and returns null when none matches.
                GameObject go = GameObject.Find("UIManager");
                instance = go.GetComponent<UIManager>();
                if (instance == null)
                {
                    instance = go.AddComponent<UIManager>();
                }
            }
            return instance;
        }

        public Transform UINormalWindowRoot
        {
            get
            {
                if (normalRoot == null)
                {
                    normalRoot = new GameObject("UINormalWindowRoot").transform;
                    // Passing false keeps the new root's identity local transform relative to the
                    // Canvas instead of compensating for the Canvas scale.
                    normalRoot.SetParent(GameObject.Find("Canvas").transform, false);
                }
                return normalRoot;
            }
        }

        #region 窗体
        // WindowID_X 对应窗体类 X（不以 UI 开头的补 UI），三个例外
        private Type WindowType(WindowID id)
        {
            // Example: WindowID_UIPhoto gives UIPhoto and WindowID_Upload2 gives UIUpload2 through
            // the name rule below; the three cases here bypass that rule.
            switch (id)
            {
                case WindowID.WindowID_Home:
                    return typeof(UIIndex);
                case WindowID.WindowID_UIRecorder:
                    // 旧版上传流程（UIUpload2）用旧版录音 UIRecord
                    return shownOrder.Count > 0 && shownOrder[shownOrder.Count - 1] == WindowID.WindowID_Upload2 ? typeof(UIRecord) : typeof(UIWorkRecord);
                case WindowID.WindowID_AR:
                    return typeof(WXB.UIAR);
            }
            string name = id.ToString().Substring("WindowID_".Length);
            // Assembly.GetType with a bare name finds only types outside any namespace in
            // UIManager's assembly and returns null otherwise, so a namespaced class such as
            // WXB.UIAR needs a case above.
            return typeof(UIManager).Assembly.GetType(name.StartsWith("UI") ? name : "UI" + name);
        }

        public UIBaseWindow ShowWindow(WindowID id, ShowWindowData data = null)
        {
            UIBaseWindow window = GetGameWindow(id);
            if (window == null)
            {
                Type type = WindowType(id);
                if (type == null)
                {
                    Debug.LogError("没有窗体 " + id);
                    return null;
                }
                // Precondition: a prefab named after the class, such as UIPrefab/UIIndex for
                // WindowID_Home, must sit in a Resources folder and carry a component of that
                // type.
                GameObject go = Instantiate(Resources.Load<GameObject>(UIResourceDefine.UIPrefabPath + type.Name));
                go.transform.SetParent(UINormalWindowRoot, false);
                window = (UIBaseWindow)go.GetComponent(type);
                window.ID = id;
                windows[id] = window;
            }
            window.gameObject.SetActive(true);
            window.transform.SetAsLastSibling();
            // 提示框、主菜单和浮动提示盖在窗体之上，不算当前窗体
            if (window.windowData.windowType == UIWindowType.Normal && id != WindowID.WindowID_MessageBox
                && id != WindowID.WindowID_UIMainMenu && id != WindowID.WindowID_UIBuff)
            {
                // Example: with [Home, UIPhoto] shown, opening Home records UIPhoto in
                // lastWindowID and leaves [UIPhoto, Home]; reopening the current top leaves
                // lastWindowID as it was.
                if (shownOrder.Count > 0 && shownOrder[shownOrder.Count - 1] != id)
                {
                    lastWindowID = shownOrder[shownOrder.Count - 1];
                }
                shownOrder.Remove(id);
                shownOrder.Add(id);
            }
            window.OnUIShow();
            return window;
        }

        // 关闭窗体：下次打开时重新创建
        public void HideWindow(WindowID id, Action onCompleted = null)
        {
            UIBaseWindow window = GetGameWindow(id);
            if (window != null)
            {
                // Destroy only takes effect at the end of the frame, so the entry is dropped and
                // the object deactivated right away.
                windows.Remove(id);
                window.gameObject.SetActive(false);
                Destroy(window.gameObject);
            }
            if (onCompleted != null)
            {
                onCompleted();
            }
        }

        public UIBaseWindow GetGameWindow(WindowID id)
        {
            UIBaseWindow window;
            // An entry whose object was destroyed elsewhere equals null under Unity's overloaded
            // comparison and is reported as not loaded.
            return windows.TryGetValue(id, out window) && window != null ? window : null;
        }

        public T GetGameWindowScript<T>(WindowID id) where T : UIBaseWindow
        {
            return GetGameWindow(id) as T;
        }

        // 当前显示的普通窗体（没有时取主菜单或任一显示中的窗体）
        public UIBaseWindow GetCurWindows()
        {
            // Newest first; ids whose windows were hidden, and so destroyed, are skipped.
            for (int i = shownOrder.Count - 1; i >= 0; i--)
            {
                UIBaseWindow window = GetGameWindow(shownOrder[i]);
                if (window != null && window.gameObject.activeSelf)
                {
                    return window;
                }
            }
            foreach (UIBaseWindow window in windows.Values)
            {
                if (window != null && window.gameObject.activeSelf)
                {
                    return window;
                }
            }
            return null;
        }

        public void HideAllShownWindow()
        {
            // Iterates a copy because HideWindow removes entries, and changing a Dictionary during
            // enumeration throws.
            foreach (KeyValuePair<WindowID, UIBaseWindow> pair in new List<KeyValuePair<WindowID, UIBaseWindow>>(windows))
            {
                if (pair.Value != null && pair.Value.windowData.windowType != UIWindowType.Fixed)
                {
                    HideWindow(pair.Key);
                }
            }
        }
        #endregion

        #region 提示框
        public void ShowMessageBox(string message)
        {
            ShowMessageBox(message, "确定", null);
        }

        public void ShowMessageBox(string message, string btnText, BtnHandler onBtn)
        {
            ShowMessageBox(message, btnText, onBtn, false);
        }

        // showClose: 是否显示右上角关闭按钮
        public void ShowMessageBox(string message, string btnText, BtnHandler onBtn, bool showClose)
        {
            // The box is one cached window, so a second call while it is open rewrites its text
            // and buttons.
            UIMessageBox box = (UIMessageBox)ShowWindow(WindowID.WindowID_MessageBox);
            box.SetMessage(message, btnText, onBtn, null, null, showClose);
        }

        public void ShowMessageBox(string message, string leftText, BtnHandler onLeft, string rightText, BtnHandler onRight)
        {
            UIMessageBox box = (UIMessageBox)ShowWindow(WindowID.WindowID_MessageBox);
            box.SetMessage(message, leftText, onLeft, rightText, onRight, false);
        }

        public void CloseMessageBox(GameObject go = null)
        {
            HideWindow(WindowID.WindowID_MessageBox);
        }

        // 短暂的浮动提示
        public void ShowUIBuff(string message)
        {
            ((UIBuff)ShowWindow(WindowID.WindowID_UIBuff)).SetMsg(message);
        }

        public void ShowVersionUpgrade(string title, string message, string btnText, Action onUpgrade, bool showCancel, Action onCancel)
        {
            UIVersionUpgrade window = (UIVersionUpgrade)ShowWindow(WindowID.WindowID_UIVersionUpgrade);
            window.SetInfo(title, message, btnText, onUpgrade, showCancel, onCancel);
        }
        #endregion
    }
}
