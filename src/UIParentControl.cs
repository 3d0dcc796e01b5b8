/*
 * Runs a multiplication check before the app returns to its home screen. Start puts four of the
 * numbers 1 to 9 on four buttons and shows the product of two of them. The player taps two
 * buttons: the first tap fills answer1 and every later tap overwrites answer2. Once both are
 * filled, checkAnswer runs 0.8 seconds later. A correct product closes the home menu and this
 * window and goes through the loading window to Home with the main menu; a wrong one shows a toast
 * and clears both answers.
 */
using UnityEngine.UI;
using UnityEngine;
using PriveRia;
using System.Collections.Generic;

public class UIParentControl : UIBaseWindow
{
    Text answer1;
    Text answer2;
    Text text1;
    Text text2;
    Text text3;
    Text text4;
    Button btn1;
    Button btn2;
    Button btn3;
    Button btn4;
    Text ResultText;

    void Awake()
    {
        // GameObject.Find searches the whole scene and returns only active objects, so these
        // buttons must exist and be active when Awake runs.
        btn1 = GameObject.Find("UIParentControl_btn1").GetComponent<Button>();
        btn2 = GameObject.Find("UIParentControl_btn2").GetComponent<Button>();
        btn3 = GameObject.Find("UIParentControl_btn3").GetComponent<Button>();
        btn4 = GameObject.Find("UIParentControl_btn4").GetComponent<Button>();
        text1 = btn1.transform.Find("Text").GetComponent<Text>();
        text2 = btn2.transform.Find("Text").GetComponent<Text>();
        text3 = btn3.transform.Find("Text").GetComponent<Text>();
        text4 = btn4.transform.Find("Text").GetComponent<Text>();
        ResultText = GameUtility.FindDeepChild<Text>(this.gameObject, "UIParentControl_ResultText");
        answer1 = GameUtility.FindDeepChild<Text>(this.gameObject, "UIParentControl_answer1");
        answer2 = GameUtility.FindDeepChild<Text>(this.gameObject, "UIParentControl_answer2");

        this.BtnOnClick("UIParentControl_CloseBtn", OnClick);
        BtnOnClick("UIParentControl_btn1", OnClick);
        BtnOnClick("UIParentControl_btn2", OnClick);
        BtnOnClick("UIParentControl_btn3", OnClick);
        BtnOnClick("UIParentControl_btn4", OnClick);
    }

    // Use this for initialization
    void Start()
    {
        //生成随机数
        int[] intArray = { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        // The four button values are the first four entries of the list that RandomSort returns.
        List<int> randomList = GameUtility.RandomSort(intArray);

        //随机生成两个不相同的数
        List<int> selectNum = new List<int>
        {
            0,1,2,3
        };
        List<int> numChoose = GameUtility.RandomSort(selectNum);

        text1.text = randomList[0].ToString();
        text2.text = randomList[1].ToString();
        text3.text = randomList[2].ToString();
        text4.text = randomList[3].ToString();
        // The target is the product of the values at the first two positions of numChoose; for a
        // list starting 7, 3, 9, 2 and a numChoose starting 2, 0, it is 9 × 7 = 63.
        ResultText.text = (randomList[numChoose[0]] * randomList[numChoose[1]]).ToString();

    }
    void checkAnswer()
    {
        // Both answers are always button labels, so they parse as the digits 1 to 9.
        int product = int.Parse(answer1.text) * int.Parse(answer2.text);

        // Only the products are compared, so any two shown numbers with the same product pass,
        // such as 3 and 4 for a target of 12 when 2 and 6 were chosen.
        if (product == int.Parse(ResultText.text))
        {
            UIHomeMenu win = UIManager.GetInstance().GetGameWindowScript<UIHomeMenu>(WindowID.WindowID_UIHomeMenu);
            if (win)
            {
                win.OnUIHide();
            }

            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIParentControl);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIHomeMenu);
            UILoading uiLoading = (UILoading)(UIManager.GetInstance().ShowWindow(WindowID.WindowID_UILoading));
            // The main menu is shown from the callback, after the loading window has brought up
            // the Home screen in portrait.
            uiLoading.ShowLoading(WindowID.WindowID_Home, 0.8f, ScreenOrientation.Portrait, false, delegate (UIBaseWindow uiShowWindow)
            {
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMainMenu);
            });
        }
        else
        {
            Assets.Scripts.UIModule.Toast toast = Assets.Scripts.UIModule.Toast.GetInstance("您选择的答案有误，请重新选择");
            toast.DisplayUnityToast("Canvas", 3f, toastPath + "Toast/ToastPanel", -400f);
            // Both answers are cleared, so the next tap starts filling answer1 again.
            answer1.text = string.Empty;
            answer2.text = string.Empty;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnClick(GameObject go)
    {
        if (go.name == "UIParentControl_CloseBtn")
        {
            OnUIHide();
        }
        else if (go.name == "UIParentControl_btn1")
        {
            // While answer1 is filled, further taps only replace answer2, and tapping the same
            // button twice uses that number twice.
            if (answer1.text.Length > 0)
            {
                answer2.text = text1.text;
            }
            else
            {
                answer1.text = text1.text;
            }
        }
        else if (go.name == "UIParentControl_btn2")
        {
            if (answer1.text.Length > 0)
            {
                answer2.text = text2.text;
            }
            else
            {
                answer1.text = text2.text;
            }
        }
        else if (go.name == "UIParentControl_btn3")
        {
            if (answer1.text.Length > 0)
            {
                answer2.text = text3.text;
            }
            else
            {
                answer1.text = text3.text;
            }
        }
        else if (go.name == "UIParentControl_btn4")
        {
            if (answer1.text.Length > 0)
            {
                answer2.text = text4.text;
            }
            else
            {
                answer1.text = text4.text;
            }
        }
        if(answer1.text.Length > 0 && answer2.text.Length > 0)
        {
            // Cancelling first leaves only one pending check, so a tap within the 0.8 seconds
            // restarts the delay and the latest pair is checked.
            base.CancelInvoke("checkAnswer");
            base.Invoke("checkAnswer", 0.8f);
        }
    }
    public override void OnUIHide()
    {
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIParentControl);
    }

}
