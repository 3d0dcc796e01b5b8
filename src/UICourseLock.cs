/*
 * Shows a locked-course prompt. Scan opens the AR camera and the scan window, hiding this prompt,
 * the main menu and the window that opened it. Close only hides the prompt. The window to return
 * to defaults to the AR window unless SetReturnWindow changes it first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PriveRia;

public class UICourseLock : UIBaseWindow                   
{
    [HideInInspector]
    public GlobalControl glb_Control;

    WindowID returnWindow = WindowID.WindowID_AR;

    
    public UICourseLock()
        : base(WindowChangeAnimation.Show)
    {

    }

    void Awake()
    {
        glb_Control = GameObject.Find("UIManager").GetComponent<GlobalControl>();
        BtnOnClick("Scan_Btn", OnClick);
        BtnOnClick("Close_Btn", OnClick);
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void SetReturnWindow(WindowID id)
    {
        this.returnWindow = id;
    }

    void OnClick(GameObject go)
    {
        if(go.name == "Scan_Btn")
        {
            GameUtility.OpenARCamera(true);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UICourseLock);
            // The caller's window is hidden here and also handed on to the scan window, so
            // scanning can lead back to it.
            UIManager.GetInstance().HideWindow(returnWindow);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu);
            UIScan window = (UIScan)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIScan);
            window.SetReturnWindow(returnWindow);
        }
        
        if(go.name == "Close_Btn")
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UICourseLock);
        }
    }

}
