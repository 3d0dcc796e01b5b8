/*
 * Shows the show-type chooser and remembers where to return. Callers set the return window, and
 * whether the main menu should also appear, through SetReturnWindowId. The course button passes
 * both settings on to the public-show window, the close button goes back to the stored window, and
 * two buttons only show a "not available yet" toast.
 */
using UnityEngine;
using PriveRia;
using UnityEngine.UI;
using Assets.Scripts.UIModule;

public class UIShowType : UIBaseWindow
{
    [HideInInspector]
    public GlobalControl glb_control;
    public Image defaultImage;
    private bool isShowHomeMenuTab = false;
    /// <summary>
    /// The return target used when SetReturnWindowId has not been called.
    /// </summary>
    private WindowID returnWindowID = WindowID.WindowID_UIArtWorkList;
    public UIShowType()
        : base(WindowChangeAnimation.Show)
    {

    }

    public override void OnUIShow()
    {
    }
    void Update()
    {

    }

   

    void Awake()
    {
        // Needs an object named UIManager with a GlobalControl component in the scene.
        glb_control = GameObject.Find("UIManager").GetComponent<GlobalControl>();
        defaultImage = GameUtility.FindDeepChild<Image>(this.gameObject, "UIShowType_CloseImageDefault");
        BtnOnClick("UIShowType_CourseBtn", Onclick);
        BtnOnClick("UIShowType_LifeBtn", Onclick);
        BtnOnClick("UIShowType_ExpandBtn", Onclick);
        BtnOnClick("UIShowType_CloseBtn", Onclick);
        BtnOnClick("MyArtWork", Onclick);

    }
    void Onclick(GameObject go)
    {
       
        if (go.name == "UIShowType_CourseBtn")
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIShowType);
            UIPublicShow script = (UIPublicShow)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIPublicShow);
            // Passes on this window's return target, so the public-show window returns where this
            // one would have.
            script.SetReturnWindowId(returnWindowID, isShowHomeMenuTab);

        }
        if (go.name == "UIShowType_LifeBtn")
        {
            // The toast says the feature is not open yet and points the user to the course show.
            Toast _toast = Toast.GetInstance("该功能尚未开启，请进入课程秀");
            _toast.DisplayUnityToast("Canvas", 3f, "", -400.0f);
        }
        if (go.name == "UIShowType_ExpandBtn")
        {
            Toast _toast = Toast.GetInstance("该功能尚未开启，请进入课程秀");
            _toast.DisplayUnityToast("Canvas", 3f, "", -400.0f);
        }
        if (go.name == "UIShowType_CloseBtn")
        {
            OnUIHide();
        }
        if (go.name == "MyArtWork")
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIShowType);
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMyArtWorkList);
        }
    }

    public void SetReturnWindowId(WindowID returnWin,bool isShowHomeMenu = false)
    {
        returnWindowID = returnWin;
        isShowHomeMenuTab = isShowHomeMenu;
    }

    /// <summary>
    /// Hides this window and shows the stored return window. The main menu is shown as well only
    /// when the flag was set.
    /// </summary>
    public override void OnUIHide()
    {
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIShowType);
        UIManager.GetInstance().ShowWindow(returnWindowID);
        if (isShowHomeMenuTab)
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMainMenu);
        }
    }
}
