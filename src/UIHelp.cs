/*
 * Help and feedback window: four topic buttons open an in-app news page and hide this window, and
 * the submit button checks the feedback text and optional phone number before posting them to the
 * server. A live counter shows how many of 400 characters remain. Leaving by the back button, by a
 * left swipe or after a successful submit goes through OnUIHide, which shows the side-line window
 * and hides this one.
 */
using UnityEngine;
using UnityEngine.UI;
using PriveRia;
using Assets.Scripts.UIModule;
using Child;

public class UIHelp : UIBaseWindow
{
    private Text chartNumber;
    private InputField suggestion;
    private InputField phoneNumber;

    void Awake()
    {
        CanInvokeUpdateCheck = false;
        chartNumber = GameUtility.FindDeepChild<Text>(gameObject, "UIHelp_ChartNumber");
        suggestion = GameUtility.FindDeepChild<InputField>(gameObject, "UIHelp_Suggestion");
        phoneNumber = GameUtility.FindDeepChild<InputField>(gameObject, "UIHelp_Phone");
        BtnOnClick("UIHelp_BackBtn", OnClick);
        BtnOnClick("UIHelp_Submit", OnClick);
        BtnOnClick("UIHelp_UnlockCourse", OnClick);
        BtnOnClick("UIHelp_PublishShow", OnClick);
        BtnOnClick("UIHelp_UsingAR", OnClick);
        BtnOnClick("UIHelp_ReviewLessons", OnClick);
    }

    void Start()
    {
        // Registered in Start, after Awake has found the suggestion field.
        suggestion.onValueChanged.AddListener(SuggestionValueChangeCheck);
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 位置获取游戏物体
    /// </summary>
    /// <param name="go"></param>
    private void OnClick(GameObject go)
    {
        // Buttons are told apart by name; each help topic passes its title and page key to
        // ShowNews.
        if (go.name == "UIHelp_BackBtn")
        {
            OnUIHide();
        }
        else if (go.name == "UIHelp_UnlockCourse")
        {
            ShowNews("如何解锁课程", "13");
        }
        else if (go.name == "UIHelp_PublishShow")
        {
            ShowNews("如何发布创客秀", "14");
        }
        else if (go.name == "UIHelp_UsingAR")
        {
            ShowNews("如何使用手机播放AR", "16");
        }
        else if (go.name == "UIHelp_ReviewLessons")
        {
            ShowNews("家长如何带宝宝复习课程", "15");
        }
        else if (go.name == "UIHelp_Submit")
        {
            // Feedback text is required but the phone number is not: an empty phone field skips
            // the format check and is sent empty.
            if (string.IsNullOrEmpty(suggestion.text))
            {
                Toast toast = Toast.GetInstance("反馈信息不能为空！");
                toast.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280);
            }
            else if (!string.IsNullOrEmpty(phoneNumber.text) && !IsTelephone(phoneNumber.text))
            {
                Toast toast = Toast.GetInstance("手机号码格式错误！");
                toast.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280);
            }
            else
            {
                HelpAndFeedBack msg = new HelpAndFeedBack();
                msg.ContentInfo = suggestion.text;
                msg.TelPhone = phoneNumber.text;
                msg.Images = null;
                StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_FeedBackAdd, msg, RectHelpAndFeedBack));
            }
        }
    }

    private void SuggestionValueChangeCheck(string v)
    {
        int length = v.Length;
        // Counts down from 400, so 25 typed characters show 375.
        chartNumber.text = (400 - length).ToString();
    }

    private void ShowNews(string titel, string key)
    {
        // Key "13" gives the site URL followed by News/View/13?view=inapp; the news window is told
        // to return here before this window is hidden.
        string WebView_Url = string.Format("{0}News/View/{1}?view=inapp",
            HTTPClient.GetInstance().WebSiteUrl, key);

        UINews NewsWindow = (UINews)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UINews);
        if (NewsWindow)
        {
            NewsWindow.SetReturnWindowId(WindowID.WindowID_UIHelp);
            NewsWindow.DoView(WebView_Url, titel, false);
            NewsWindow.SetReturnWindowId(WindowID.WindowID_UIHelp);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIHelp);
        }
    }

    private void RectHelpAndFeedBack(SimpleJSON.JSONNode N)
    {
        // ReturnCode is read as a boolean; true closes the window after the success toast, and
        // otherwise the window stays open for another try.
        bool rc = N["ReturnCode"].AsBool;
        if(rc)
        {
            Toast toast = Toast.GetInstance("提交成功！");
            toast.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280);
            OnUIHide();
        }
        else
        {
            Toast toast = Toast.GetInstance("提交失败！");
            toast.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280);
        }
    }

    bool IsTelephone(string str_telephone)
    {
        // Accepts exactly 11 digits: a 1, then one of 3, 4, 5, 7 or 8, then nine more; spaces or a
        // leading plus sign fail.
        return System.Text.RegularExpressions.Regex.IsMatch(str_telephone, @"^[1][47358]\d{9}$");
    }
    
    /// <summary>
    /// Shows the side-line window before hiding this one; the back button, a left swipe and a
    /// successful submit all close the window through here.
    /// </summary>
    public override void OnUIHide()
    {
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_UISideLine);
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIHelp);
    }

    private void OnSwipe(SwipeGesture gesture)
    {
        Vector2 move = gesture.Move;
        float speed = gesture.Velocity;
        FingerGestures.SwipeDirection dir = gesture.Direction;
        Debug.Log("OnSwipe,move=" + move.ToString() + ",velocity=" + speed + ",direction=" + dir.ToString());
        // Only a left swipe closes the window; other directions are just logged.
        if (dir == FingerGestures.SwipeDirection.Left)
        {
            //滑动后页面动画触发机制,保护滑动触发方式，不做改变
            OnUIHide();
        }
    }
    public override void OnUIShow()
    {
    }
}
