/*
 * The about window shows the app version and returns to the settings window on the back button or
 * an upward swipe.
 */
using UnityEngine;
using UnityEngine.UI;
using PriveRia;
public class UIAboutUS : UIBaseWindow
{
    public Text VersionText;
    void Awake()
    {
        // Turns off the base window's update-check flag for this window.
        CanInvokeUpdateCheck = false;

        BtnOnClick("UIAboutUS_BackBtn", OnClick);

        VersionText = PriveRia.GameUtility.FindDeepChild<Text>(gameObject, "UIAboutUS_Version");
        // The configured version string is shown with a "V" in front.
        VersionText.text = "V" + ConfigManager.GetInstance().Version;

    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public override void OnUIShow()
    {
    }
    void OnClick(GameObject go)
    {
        if (go.name == "UIAboutUS_BackBtn")
        {
            OnUIHide();
        }

    }
    public override void OnUIHide()
    {
        // Settings is shown before this window is hidden.
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_UISetting);
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIAboutUS);
    }

    void OnSwipe(SwipeGesture gesture)
    {
        Vector2 move = gesture.Move;
        float velocity = gesture.Velocity;
        FingerGestures.SwipeDirection direction = gesture.Direction;
        Debug.Log("OnSwipe,move=" + move.ToString() + ",velocity=" + velocity + ",direction=" + direction.ToString());
        if (direction == FingerGestures.SwipeDirection.Up)
        {
            OnUIHide();
        }
    }
}
