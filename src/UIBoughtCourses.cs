/*
 * Shows a grid of course levels for the current infant, with two course types that the two tab
 * buttons switch between. LoadGridCard clears the grid, updates the tab highlight and asks the
 * server which levels of CurrCourseType are unlocked. RectPostMsg turns the reply into a list of
 * level numbers. CreateCourseLevelItem then builds one item per key of
 * ConfigManager.LevelDisplayState and marks a level as bought when its key is in that list. Each
 * item gets the unlock panel, where UnLockCourseByCode redeems a typed code and reloads the grid
 * on success. The back button and a right swipe return to the side line window.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using PriveRia;
using SimpleJSON;
using Assets.Scripts.UIModule;

public class UIBoughtCourses : UIBaseWindow
{
    GlobalControl glb_Control;
    GameObject scanBtn;
    GameObject ContentGrid;
    GameObject UIAR_TopDesc;
    GameObject No_Message;

    GameObject qiaosi_default;
    GameObject qiaosi_blue;
    GameObject xc_default;
    GameObject xc_blue;
    GameObject unlockPanelObj;
    int CurrCourseType; // 0敲思   1随机点读
    void Awake()
    {
        glb_Control = GameObject.Find("UIManager").GetComponent<GlobalControl>();
        ContentGrid = GameUtility.FindDeepChild(gameObject, "course_grid").gameObject;
        No_Message = GameUtility.FindDeepChild(gameObject, "no_message").gameObject;
        // The unlock panel is shared: each grid item receives this reference, and it is hidden
        // again by the close button or a successful unlock.
        unlockPanelObj = GameUtility.FindDeepChild(gameObject, "UIBoughtCourses_UnlockPanel").gameObject;
        qiaosi_default = GameUtility.FindDeepChild(gameObject, "QiaoSi_Default").gameObject;
        qiaosi_blue = GameUtility.FindDeepChild(gameObject, "QiaoSi_Blue").gameObject;
        xc_default = GameUtility.FindDeepChild(gameObject, "XCRead_Default").gameObject;
        xc_blue = GameUtility.FindDeepChild(gameObject, "XCRead_Blue").gameObject;


        scanBtn = BtnOnClick("UIAR_ScanBtn", OnClick);
        BtnOnClick("UIAr_BackBtn", OnClick);
        GameObject btn1 = BtnOnClick("UIBoughtCourse_Btn_QiaoSi", OnClick);
        GameObject btn2 = BtnOnClick("UIBoughtCourse_Btn_XCRead", OnClick);
        BtnOnClick("UIBoughtCourses_CloseBtn", OnClick);
        BtnOnClick("UIBoughtCourses_UnlockBtn", OnClick);
    }

    void Start()
    {
        // Each start resets to course type 0 before the first load.
        CurrCourseType = 0;
        LoadGridCard();

        // 专用于红外线屏
        if (ConfigManager.GetInstance().obj.AccountId == "57")
        {
            // Only this AccountId value hides the scan button; every other account keeps it.
            scanBtn.SetActive(false);
        }
    }

    void OnClick(GameObject go)
    {
        if (go.name == "UIAR_ScanBtn")
        {
            GameUtility.OpenARCamera(true);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIBoughtCourses);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UISideLine);

            // The scan window is told to return here, after this window and the side line are
            // hidden and the AR camera is opened.
            var scanWindow = UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIScan) as UIScan;
            scanWindow.SetReturnWindow(WindowID.WindowID_UIBoughtCourses, false);
        }
        else if (go.name == "UIAr_BackBtn")
        {
            OnUIHide();
        }
        else if (go.name == "UIBoughtCourse_Btn_QiaoSi")
        {
            CurrCourseType = 0;
            LoadGridCard();
        }
        else if (go.name == "UIBoughtCourse_Btn_XCRead")
        {
            CurrCourseType = 1;
            LoadGridCard();
        }
        else if (go.name == "UIBoughtCourses_CloseBtn")
        {
            // Closing clears both the InputField and the NativeEditBox text on the same object, so
            // the next opening of the panel starts empty.
            Transform inputGo = GameUtility.FindDeepChild(gameObject, "UIBoughtCourses_InputField");
            var inputText = inputGo.GetComponent<InputField>();
            inputText.text = string.Empty;
            inputGo.GetComponent<NativeEditBox>().text = string.Empty;
            unlockPanelObj.SetActive(false);
        }
        else if (go.name == "UIBoughtCourses_UnlockBtn")
        {
            UnLockCourseByCode();
        }

    }

    public void LoadGridCard()
    {
        // clear all grid card item
        ClearAllItem();

        // A missing or non-numeric InfantId becomes 0 through the ToInt default.
        int InfantId = GameUtility.ToInt(ConfigManager.GetInstance().obj.InfantId, 0);
        // The blue image marks the active tab and the default image the inactive one; the two
        // types swap which pair is shown.
        if (CurrCourseType == 0)
        {
            qiaosi_blue.SetActive(true);
            qiaosi_default.SetActive(false);
            xc_default.SetActive(true);
            xc_blue.SetActive(false);
        }
        else if (CurrCourseType == 1)
        {
            qiaosi_blue.SetActive(false);
            qiaosi_default.SetActive(true);
            xc_default.SetActive(false);
            xc_blue.SetActive(true);
        }
        //9. 获取某幼儿课程的解锁状态 API 必填参数：InfantId（幼儿ID）、CourseType（课程类型，0=敲思课程、1=随机点读课程）
        UnlockedCourseLevels param_09 = new UnlockedCourseLevels();
        param_09.infantId = InfantId;
        param_09.courseType = CurrCourseType;
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_GetUnlockedCourseLevels, param_09, RectPostMsg, false));
    }
    
    void RectPostMsg(JSONNode N)
    {
        // On failure purchaseData stays empty, so the grid is still drawn with every level marked
        // as not bought.
        int returnCode = N["ReturnCode"].AsInt;
        List<int> purchaseData = new List<int>();
        if (returnCode == (int)EM_ReturnCode.HTTPApiCode_Success)
        {
            // Each Data entry is parsed to an int, with 0 for non-numeric text. For example, Data
            // ["1","3"] gives [1,3], so items for keys 1 and 3 are bought and key 2 is not.
            for (int i = 0; i < N["Data"].Count; i++)
            {
                string value = N["Data"][i].Value;
                purchaseData.Add(GameUtility.ToInt(value, 0));
            }
        }
        else
        {
            Toast to = Toast.GetInstance("获取已购课程失败");
            to.DisplayUnityToast("Canvas", 1.5f, string.Empty);
        }
        ClearAllItem(); //连点时先到的应答已加过一组
        CreateCourseLevelItem(purchaseData);
    }

    public void CreateCourseLevelItem(List<int> purchaseData)
    {
        Dictionary<int, bool> levelPlayState = ConfigManager.GetInstance().LevelDisplayState;
        // With no display state the no-message view shows and the grid stays empty, since it was
        // cleared just before.
        if (levelPlayState == null||levelPlayState.Count==0)
        {
            No_Message.SetActive(true);
            return;
        }
        else
        {
            No_Message.SetActive(false);
            // One item per LevelDisplayState key, in the dictionary's enumeration order; the
            // prefab is loaded again on each pass.
            foreach (var item in levelPlayState)
            {
                bool isBuy = purchaseData.Contains(item.Key);

                string LevelItem = UIResourceDefine.UIPrefabPath + "BoughtCourseItem";
                GameObject tempObj = Resources.Load<GameObject>(LevelItem);
                GameObject bufflistItem = GameObject.Instantiate(tempObj, Vector3.zero, Quaternion.identity);
                // The key suffix gives each item a distinct name, for example BoughtCourseItem_2.
                bufflistItem.name = "BoughtCourseItem_" + item.Key;
                BoughtCourseItem holditemdata = bufflistItem.GetComponent<BoughtCourseItem>();
                holditemdata.initLevelItem(CurrCourseType,item.Key, isBuy, unlockPanelObj);
                // After reparenting into the grid, the local scale is reset to one.
                bufflistItem.transform.SetParent(ContentGrid.transform);
                bufflistItem.transform.localScale = Vector3.one;
            }


        }

    }

    public void UnLockCourseByCode()
    {
        Transform inputGo = GameUtility.FindDeepChild(gameObject, "UIBoughtCourses_InputField");
        var inputText = inputGo.GetComponent<InputField>();
        string tempStr = inputText.text;

        if (string.IsNullOrEmpty(tempStr))
        {
            Toast to = Toast.GetInstance("请输入正确的课程兑换码");
            to.DisplayUnityToast("Canvas", 3, string.Empty, -400);
            return;
        }

        // The code is trimmed and lower-cased before sending; for example " AbC1 " is sent as
        // "abc1".
        tempStr = tempStr.Trim().ToLower();
        int InfantId = GameUtility.ToInt(ConfigManager.GetInstance().obj.InfantId,0);
        //12. 扫描课程卡片 API 必填参数：InfantId（幼儿ID）、ScanCode（扫描内容）、CourseType（课程类型，0、1）、CourseLevel（课程级别，1~5）
        ScanCourseClassifyCardParam param_12 = new ScanCourseClassifyCardParam();
        param_12.InfantId = InfantId;
        param_12.ScanCode = tempStr;
        // Type and level come from ClassRoomManager, not from this window's CurrCourseType tab.
        param_12.CourseType = ClassRoomManager.GetInstance().CurrCourseType;
        param_12.CourseLevel = ClassRoomManager.GetInstance().CurrCourseLevel;
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_ScanCourseClassifyCard, param_12, N =>{
            int returnCode = N["ReturnCode"].AsInt;
            if (returnCode == (int)EM_ReturnCode.HTTPApiCode_Success)
            {
                unlockPanelObj.SetActive(false);
                // A successful unlock reloads the grid and clears the input; on failure the input
                // keeps the text so the user can correct it, and the server Message is shown.
                LoadGridCard();

                inputText.text = string.Empty;
                inputGo.GetComponent<NativeEditBox>().text = string.Empty;
            }
            else
            {
                Toast to = Toast.GetInstance((string)N["Message"]);
                to.DisplayUnityToast("Canvas", 1.5f, string.Empty);
            }
        }, true));
    }


    public void ClearAllItem()
    {
        Transform content = GameUtility.FindDeepChild(gameObject, "course_grid");

        // The child count is taken once; Destroy takes effect at the end of the frame, so the
        // children are still there while the loop indexes them.
        for (int i = 0, imax = content.childCount; i < imax; i++)
        {
            var go = content.transform.GetChild(i).gameObject;
            if (go != null)
            {
                GameObject.Destroy(go);
            }
        }
    }
    
    public override void OnUIHide()
    {
        // An open message box is hidden first, so it does not stay over the side line window.
        if (GameObject.Find("UIMessageBox(Clone)"))
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_MessageBox);
        }

        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIBoughtCourses);
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_UISideLine);
    }

    public override void OnUIShow()
    {
    }

    void OnSwipe(SwipeGesture gesture)
    {
        Vector2 move = gesture.Move;
        float velocity = gesture.Velocity;
        FingerGestures.SwipeDirection direction = gesture.Direction;
        // A right swipe acts like the back button; other directions are ignored.
        if (direction == FingerGestures.SwipeDirection.Right)
        {
            OnUIHide();
        }
    }

}
