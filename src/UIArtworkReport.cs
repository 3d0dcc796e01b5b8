/*
 * Collects a report about one art work, made of the chosen category toggles, free text and an
 * optional phone number, and posts it to the server. The caller sets artworkId and artworkName
 * before submitting. Awake finds the controls by name, and Start makes the character counter
 * follow the text. Leaving by the back button, a swipe right or a successful submit reshows the
 * preview window's web view and hides this window.
 */
using UnityEngine;
using System.Collections.Generic;
using PriveRia;
using UnityEngine.UI;
using SimpleJSON;
using System;
using System.Text.RegularExpressions;
using System.Linq;
using Assets.Scripts.UIModule;

public class UIArtworkReport : UIBaseWindow
{

    /// <summary>
    /// Set from outside before submitting; both values are sent unchanged in the report.
    /// </summary>
    public int artworkId;
    public string artworkName = string.Empty;

    private Text chartNumber;
    private InputField suggestion;
    private InputField phoneNumber;
    private GameObject CheckboxsPanel;
    // Use this for initialization
    void Awake()
    {
        CanInvokeUpdateCheck = false;
        chartNumber = GameUtility.FindDeepChild<Text>(gameObject, "UIArtworkReport_ChartNumber");
        suggestion = GameUtility.FindDeepChild<InputField>(gameObject, "UIArtworkReport_Suggestion");
        phoneNumber = GameUtility.FindDeepChild<InputField>(gameObject, "UIArtworkReport_Phone");
        CheckboxsPanel = GameUtility.FindDeepChild(gameObject, "UIArtworkReport_Checkbox").gameObject;
        BtnOnClick("UIArtworkReport_BackBtn", OnClick);
        BtnOnClick("UIArtworkReport_Submit", OnClick);
    }
    void Start()
    {
        suggestion.onValueChanged.AddListener(SuggestionValueChangeCheck);
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnClick(GameObject go)
    {
        if (go.name == "UIArtworkReport_BackBtn")
        {
            OnUIHide();
        }
        else if (go.name == "UIArtworkReport_Submit")
        {
            ReportSubmit();
        }
    }
    void SuggestionValueChangeCheck(string v)
    {
        // Shows how many of 400 characters remain; for example, 35 typed characters show 365.
        int length = v.Length;
        chartNumber.text = (400 - length).ToString();
    }
    private void ReportSubmit()
    {
        // At least one toggle under the checkbox panel must be on. Otherwise a toast asks for a
        // category and nothing is sent.
        var toggles = new List<Toggle>();
        CheckboxsPanel.GetComponentsInChildren(toggles);
        var togglesChosen = toggles.Where(x => x.isOn).ToList();
        if(togglesChosen == null || togglesChosen.Count < 1)
        {
            Toast mtoast = Toast.GetInstance("请选择举报内容分类！");
            mtoast.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280);
            return;
        }
        // The phone number is optional: an empty field passes, and anything else must match
        // IsTelephone.
        if(!string.IsNullOrEmpty(phoneNumber.text) && !IsTelephone(phoneNumber.text))
        {
            Toast mtoast = Toast.GetInstance("手机号码格式错误！");
            mtoast.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280);
            return;
        }
        FeedBackReportAdd model = new FeedBackReportAdd();
        model.ArtworkId = artworkId;
        model.ArtworkName = artworkName;
        model.ContentInfo = suggestion.text;
        model.TelPhone = phoneNumber.text;
        // Labels is the text of each chosen toggle's Label child, joined with "|"; two chosen
        // toggles labelled A and B give "A|B".
        var arr = togglesChosen.Select(x => GameUtility.FindDeepChild<Text>(x.gameObject, "Label").text).ToArray();
        model.Labels = string.Join("|", arr);
        model.Images = null;
        // The reply's ReturnCode decides the outcome: success shows a toast and closes the window,
        // and failure shows a toast and leaves the window open.
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_FeedBackReportAdd, model, (N) =>
         {
             bool result = N["ReturnCode"].AsBool;
             if(result)
             {
                 Toast mtoast = Toast.GetInstance("提交成功！");
                 mtoast.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280);
                 this.OnUIHide();
             }
             else
             {
                 Toast mtoast = Toast.GetInstance("提交失败！");
                 mtoast.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280);
             }
         }, false, string.Empty, null));
    }
    /// <summary>
    /// 验证是否手机号
    /// </summary>
    /// <param name="str_telephone"></param>
    /// <returns></returns>
    bool IsTelephone(string str_telephone)
    {
        // Matches exactly 11 digits: a 1, then one of 4, 7, 3, 5 or 8, then nine more digits.
        return Regex.IsMatch(str_telephone, @"^[1][47358]\d{9}$");
    }
    //隐藏 载入web页面
    public override void OnUIHide()
    {
        // ShowWindow is used to get the preview window, whose web view is made visible again
        // before this window is hidden.
        UIPreView win = (UIPreView)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIPreView);
        win.webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIArtworkReport);
    }
    //出现隐藏
    private void OnSwipe(SwipeGesture gesture)
    {
        Vector2 move = gesture.Move;
        float velocity = gesture.Velocity;
        FingerGestures.SwipeDirection direction = gesture.Direction;
        Debug.Log("OnSwipe,move=" + move + ",velocity=" + velocity + ",direction=" + direction);
        //右划手势动作
        if (direction == FingerGestures.SwipeDirection.Right)
        {
            OnUIHide();
        }
    }
    public override void OnUIShow()
    {
    }
}
