using System.Collections;
using System.Collections.Generic;
using JPush;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using PriveRia;
using SimpleJSON;

public class JPushBehaviour : MonoBehaviour
{
    public string registrationId = string.Empty;

    private int retryCount = 0;

    public bool isBindingDevice = false;

    private void Start()
    {
        // 初始化
        JPushBinding.SetDebug(false);
        JPushBinding.Init(gameObject.name);
    }

    private void OnGetRegistrationId(string result)
    {
        Debug.Log("JPush on get registration Id: " + result);
        registrationId = result;
        BindingDevice();
    }

    private void OnReceiveMessage(string result)
    {
        Debug.Log("recv----message-----" + result);
    }

    private void OnReceiveNotification(string result)
    {
        Debug.Log("recv---notification---" + result);
    }

    private void OnOpenNotification(string result)
    {
        Debug.Log("recv---openNotification---" + result);
        try
        {
            var resultData = JSON.Parse(result);
            var extrasInfo = resultData != null ? resultData["extras"] : null;
            int openType=0;
            string openContent=string.Empty;

            if (extrasInfo != null && extrasInfo.Count > 0)
            {
                openType = extrasInfo["openType"] != null ? extrasInfo["openType"].AsInt : 0 ;
                openContent = extrasInfo["openContent"] != null ? extrasInfo["openContent"].Value : string.Empty;
            }
            UIManager.GetInstance().HideAllShownWindow();

            if (openType == 1)
            {
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMessage);
                GlbUIControl.CurrentMenuIndex = 3;
            }
            else if (openType == 2 && !string.IsNullOrEmpty(openContent))
            {
                UIShowWebView webView = (UIShowWebView)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIShowWebView);
                webView.SetReturnWindowId(WindowID.WindowID_Home);
                webView.DoView(openContent, "创客新闻", ScreenOrientation.Portrait, true, true);
                GlbUIControl.CurrentMenuIndex = 0;
            }
            else
            {
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Home);
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMainMenu);
                GlbUIControl.CurrentMenuIndex = 0;
            }
        }
        catch
        {
            UIManager.GetInstance().HideAllShownWindow();
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Home);
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMainMenu);
            GlbUIControl.CurrentMenuIndex = 0;
        }
    }

    private void OnJPushTagOperateResult(string result)
    {
        Debug.Log("JPush tag operate result: " + result);
    }

    private void OnJPushAliasOperateResult(string result)
    {
        Debug.Log("JPush alias operate result: " + result);
    }

    public void BindingDevice(int OpType = 0)
    {
        int Platform = 1;
        #if UNITY_IOS
        Platform = 2;
        #elif UNITY_ANDROID
        Platform = 1;
        #endif
        
        if (!string.IsNullOrEmpty(ConfigManager.GetInstance().obj.InfantId) && ConfigManager.GetInstance().obj.InfantId != "0")
        {
            PriveRia.BindingDevice BindingData = new PriveRia.BindingDevice();
            BindingData.InfantId = ConfigManager.GetInstance().obj.InfantId.ToInt();
            BindingData.OrganId = ConfigManager.GetInstance().obj.OrganId.ToInt();
            BindingData.UniqueId = registrationId;
            BindingData.PlatformType = Platform;
            BindingData.OpType = OpType;

            if (OpType == 0)
            {
                StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_BindingDevice, BindingData, RectBindingDeviceMsg));
            }
            else
            {
                StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_BindingDevice, BindingData, RectUnBindingDeviceMsg));
            }
        }
    }

    private void RectBindingDeviceMsg(SimpleJSON.JSONNode N)
    {
        int returnCode = N["ReturnCode"].AsInt;
        if (returnCode == (int)EM_ReturnCode.HTTPApiCode_Success)
        {
            isBindingDevice = true;
        }
        else
        {
            isBindingDevice = false;
        }
    }
    private void RectUnBindingDeviceMsg(SimpleJSON.JSONNode N)
    {
        int returnCode = N["ReturnCode"].AsInt;
        if (returnCode == (int)EM_ReturnCode.HTTPApiCode_Success)
        {
            isBindingDevice = false;
        }
    }


    public IEnumerator JPushGetRegistrationId()
    {
        yield return new WaitForSeconds(10);
        string registrationId = JPushBinding.GetRegistrationId();
        if (retryCount < 20)
        {
            if (!string.IsNullOrEmpty(registrationId))
            {
                OnGetRegistrationId(registrationId);
            }
            else
            {
                StartCoroutine(JPushGetRegistrationId());
            }
            retryCount++;
        }
    }
}
