/*
 * Offers two ways to get a picture. Each one asks the current Android activity to run its
 * TakePhoto method, with "takePhoto" for capture or an empty string for the photo button, and then
 * closes the window. The back and cancel buttons only close it. At start the window is raised by
 * the offset height from GameUtility.
 */
using UnityEngine;
using System;

using PriveRia;

public class UIPhoto : UIBaseWindow
{
    void Awake()
    {
        this.BtnOnClick("UIPhoto_Back", OnClick);
        this.BtnOnClick("UIPhoto_Capture", OnClick);
        this.BtnOnClick("UIPhoto_Photo", OnClick);
        this.BtnOnClick("UIPhoto_Canel", OnClick);

    }

    void Start()
    {
        Vector3 pos = this.transform.localPosition;
        // Raises the window by the offset height and leaves x and z unchanged.
        pos.y += GameUtility.GetOffsetHeight();
        transform.localPosition = new Vector3(pos.x, pos.y, pos.z);
    }

    void Update()
    {
    }

    void OnClick(GameObject go)
    {
        if (go.name == "UIPhoto_Back")
        {
            OnUIHide();
        }
        else if (go.name == "UIPhoto_Canel")
        {
            this.OnUIHide();
        }
        else if (go.name == "UIPhoto_Capture")
        {
            ShowCapture();
        }
        else if (go.name == "UIPhoto_Photo")
        {
            ShowPhoto();
        }
    }

    public override void OnUIShow()
    {
    }

    public override void OnUIHide()
    {
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIPhoto);
    }

    void ShowPhoto()
    {
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            // The call is made only when an activity object comes back.
            if (jo != null) // when not run from UnityPlayerActivity, it is null
            {                        
               jo.Call("TakePhoto", string.Empty);
               jo.Dispose();
            }
            jc.Dispose();
        }
        catch (Exception e)
        {
            // Exceptions are only logged, and the window still closes afterwards.
            Debug.LogError(e);
        }
        this.OnUIHide();
    }

    void ShowCapture()
    {
        try {   
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            if (jo != null) // when not run from UnityPlayerActivity, it is null
            { 
                // Passing "takePhoto" is the only difference from ShowPhoto, which passes an empty
                // string.
                jo.Call("TakePhoto", "takePhoto");
                jo.Dispose();
            }
            jc.Dispose();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        this.OnUIHide();
    }
}
