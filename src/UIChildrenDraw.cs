/*
 * Drives the drawing-course level picker. On Start it restarts the background music after a short
 * delay and asks the server which levels of course type 1 are unlocked. It then gives each
 * UIChildrenDraw_LevelItem under "LevelPanel" a 1-based level number, its lock state and the
 * shared unlock panel. A locked item opens that panel, and the unlock button sends the typed code
 * for the level the item stored in ClassRoomManager; on success that level joins the list and the
 * items are refreshed. Other buttons stop the music and switch to the home menu or the AR and H5
 * story windows, and a repeating timer spawns animated smoke puffs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.UIModule;
using UnityEngine.UI;
using System.Linq;
using PriveRia;
using DG.Tweening;

public class UIChildrenDraw : UIBaseWindow
{
    /// <summary>
    /// The unlock-code panel is found once and handed to every level item, so a tap on any locked
    /// item opens this same panel.
    /// </summary>
    private GameObject unlockPanelObj;
    /// <summary>
    /// Gets a new list in each GetUnlockedCourseLevels reply, and UnLockCourseByCode later appends
    /// to it; it stays null until that first reply arrives.
    /// </summary>
    private List<int> unlockLevelData;


    public UIChildrenDraw() : base(WindowChangeAnimation.Show)
    {
    }

    void Awake()
    {
        this.unlockPanelObj = GameUtility.FindDeepChild(this.gameObject, "UIChildrenDraw_UnlockPanel").gameObject;

        // All six buttons share one OnClick that dispatches on the clicked object's name, so
        // renaming a button in the scene also requires changing the matching string in OnClick.
        BtnOnClick("ChildrenDraw_BackBtn", OnClick);
        BtnOnClick("LinkAR", OnClick);
        BtnOnClick("LinkGame", OnClick);
        BtnOnClick("UIChildrenDraw_UnlockPanel_CloseBtn", OnClick);
        BtnOnClick("UIChildrenDraw_UnlockPanel_CancelBtn", OnClick);
        BtnOnClick("UIChildrenDraw_UnlockPanel_UnlockBtn", OnClick);

    }

    // Use this for initialization
    void Start()
    {
        LoadCourseLevel();
        // Calls yan by name every 0.6 s, starting at once; each puff's tween runs 4 × 0.5 s = 2 s,
        // so up to four puffs are on screen together.
        InvokeRepeating("yan", 0f, 0.6f);

    }
    void OnClick(GameObject go)
    {
        if (go.name == "ChildrenDraw_BackBtn")
        {
            OnUIHide();
            BgAudioManager.getInstance().StopPlayAudio();
        }
        else if (go.name == "LinkAR")
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIChildrenDraw);
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIChildrensStory_AR);
            BgAudioManager.getInstance().StopPlayAudio();
        }
        else if (go.name == "LinkGame")
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIChildrenDraw);
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIChildrensStory_H5);
            BgAudioManager.getInstance().StopPlayAudio();
        }
        else if (go.name == "UIChildrenDraw_UnlockPanel_CloseBtn" || go.name == "UIChildrenDraw_UnlockPanel_CancelBtn")
        {
            // Both the Unity InputField and the NativeEditBox on the same object are cleared, so
            // the panel opens empty next time; a successful unlock clears both in the same way.
            var inputGo = GameUtility.FindDeepChild(this.gameObject, "UIChildrenDraw_UnlockPanel_InputField");
            var inputText = inputGo.GetComponent<InputField>();
            inputText.text = string.Empty;
            inputGo.GetComponent<NativeEditBox>().text = string.Empty;

            unlockPanelObj.SetActive(false);
        }
        else if (go.name == "UIChildrenDraw_UnlockPanel_UnlockBtn")
        {
            UnLockCourseByCode();
        }
    }

    public void LoadCourseLevel()
    {
        StartCoroutine(LoadBgMp3());

        // The stored InfantId is parsed with 0 as the fallback passed to GameUtility.ToInt.
        int InfantId = GameUtility.ToInt(ConfigManager.GetInstance().obj.InfantId, 0);
        UnlockedCourseLevels postMsg = new UnlockedCourseLevels();
        postMsg.infantId = InfantId;
        postMsg.courseType = 1;
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_GetUnlockedCourseLevels, postMsg, (N) =>
        {
            int r = N["ReturnCode"].AsInt;
            // The list is rebuilt on every reply, even a failed one, so FilterCourseLevel always
            // receives a list; after a failure it is empty and every item shows as locked.
            this.unlockLevelData = new List<int>();
            if (r == 1)
            {
                for (int i = 0; i < N["Data"].Count; i++)
                {
                    string levelStr = N["Data"][i].Value;
                    // A Data entry that doesn't parse becomes 0, which matches no item because
                    // levels are numbered from 1.
                    this.unlockLevelData.Add(GameUtility.ToInt(levelStr, 0));
                }
            }
            else
            {
                var toast = Toast.GetInstance("获取课程信息失败");
                toast.DisplayUnityToast("Canvas", 1.5f, "");
            }

            FilterCourseLevel(this.unlockLevelData);
        }, false, "", null, API_VER.VER_11));

    }

    /// <summary>
    /// Items are matched to levels by position: the i-th UIChildrenDraw_LevelItem returned by
    /// GetComponentsInChildren gets level i+1. For example, Data ["1","3"] with four items unlocks
    /// items 1 and 3 and locks 2 and 4.
    /// </summary>
    public void FilterCourseLevel(List<int> unlockLevelData)
    {
        var levelPanel = GameUtility.FindDeepChild(this.gameObject, "LevelPanel").gameObject;
        var levelGroup = levelPanel.GetComponentsInChildren<UIChildrenDraw_LevelItem>();
        var levelList = levelGroup.ToList();

        for (int i = 1; i <= levelList.Count; i++)
        {
            var levelItem = levelList[i - 1];
            var isUnlocked = unlockLevelData.Contains(i);
            levelItem.initLevelItem(i, isUnlocked, this.unlockPanelObj);
        }
    }

    /// <summary>
    /// Empty input only shows a toast and returns; no request is sent.
    /// </summary>
    public void UnLockCourseByCode()
    {
        var inputGo = GameUtility.FindDeepChild(this.gameObject, "UIChildrenDraw_UnlockPanel_InputField");
        var inputText = inputGo.GetComponent<InputField>();

        var userInput = inputText.text;
        if (string.IsNullOrEmpty(userInput))
        {
            var toast = Toast.GetInstance("请输入正确的课程兑换码");
            toast.DisplayUnityToast("Canvas", 3f, "", -400);
            return;
        }

        // Surrounding spaces are dropped and the code is lower-cased, so " AbC1 " is sent as
        // "abc1".
        userInput = userInput.Trim().ToLower();

        int InfantId = GameUtility.ToInt(ConfigManager.GetInstance().obj.InfantId, 0);
        ScanCourseClassifyCardParam postMsg = new ScanCourseClassifyCardParam();
        postMsg.InfantId = InfantId;
        postMsg.ScanCode = userInput;
        // Type and level come from ClassRoomManager, which the tapped locked item set just before
        // it opened this panel.
        postMsg.CourseType = ClassRoomManager.GetInstance().CurrCourseType;
        postMsg.CourseLevel = ClassRoomManager.GetInstance().CurrCourseLevel;
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_ScanCourseClassifyCard, postMsg, (N) =>
        {
            int r = N["ReturnCode"].AsInt;
            if (r == 1)
            {
                unlockPanelObj.SetActive(false);

                // The level is added only if it is missing, so a repeated success never duplicates
                // it, and the items are redrawn only when the list has changed.
                var nextLevel = ClassRoomManager.GetInstance().CurrCourseLevel;
                if (!unlockLevelData.Contains(nextLevel))
                {
                    unlockLevelData.Add(nextLevel);
                    FilterCourseLevel(unlockLevelData);
                }

                // The input is cleared only on success; after a failure the code stays so the user
                // can correct it.
                inputText.text = string.Empty;
                inputGo.GetComponent<NativeEditBox>().text = string.Empty;
            }
            else
            {
                var toast = Toast.GetInstance((string)N["Message"]);
                toast.DisplayUnityToast("Canvas", 1.5f, "");
            }
        }, true, "", null, API_VER.VER_11));
    }

    /// <summary>
    /// Stops whatever is playing, waits one second, then streams Course_Draw_Bg.mp3 from the folder
    /// at OssUrl.
    /// </summary>
    IEnumerator LoadBgMp3()
    {
        BgAudioManager.getInstance().StopPlayAudio();
        yield return new WaitForSeconds(1f);
        string audioPath = string.Format("{0}CourseResourcesFile/Sound/Course_Draw_Bg.mp3", HTTPClient.GetInstance().OssUrl);
        BgAudioManager.getInstance().PlayNetWorkFile(audioPath, true);
    }


    public override void OnUIHide()
    {
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIChildrenDraw);
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIHomeMenu);
    }

    public override void OnUIShow()
    {

    }


    /// <summary>
    /// Clones the "Yan" template under "Locomotive" and tweens it in four 0.5 s steps: it rises 20
    /// units while scaling to 1.2, then moves near markers Yan1, Yan2 and Yan3 (each offset by 20
    /// on x) at scales 1.5, 2 and 1.3, fading out in the last step. The clone is destroyed at the
    /// end. SetActive(true) makes it visible even if the template is inactive.
    /// </summary>
    public void yan()
    {

        GameObject oldyan = GameUtility.FindDeepChild(this.gameObject, "Yan").gameObject;
        GameObject clone = GameObject.Instantiate(oldyan);

        Transform smoke = clone.transform;
        smoke.SetParent(GameUtility.FindDeepChild(this.gameObject, "Locomotive"));
        // SetParent(Transform) keeps the world transform, so local scale and position are reset
        // afterwards to match the template's local values.
        smoke.localScale = Vector3.one;
        smoke.localPosition = oldyan.transform.localPosition;
        clone.SetActive(true);

        var seq = DOTween.Sequence();



        // Join runs the scale tween alongside the move, so each step lasts 0.5 s rather than 1 s.
        seq.Append(smoke.DOLocalMove(new Vector3(smoke.localPosition.x, smoke.localPosition.y + 20f), 0.5f)).Join(smoke.DOScale(new Vector3(1.2f, 1.2f, 1.0f), 0.5f));
        var yan1 = GameUtility.FindDeepChild(this.gameObject, "Yan1");
        seq.Append(smoke.DOLocalMove(new Vector3(yan1.localPosition.x + 20f, yan1.localPosition.y), 0.5f)).Join(smoke.DOScale(new Vector3(1.5f, 1.5f, 1.0f), 0.5f));
        var yan2 = GameUtility.FindDeepChild(this.gameObject, "Yan2");
        seq.Append(smoke.DOLocalMove(new Vector3(yan2.localPosition.x + 20f, yan2.localPosition.y + 8f), 0.5f)).Join(smoke.DOScale(new Vector3(2f, 2f, 1.0f), 0.5f));
        var yan3 = GameUtility.FindDeepChild(this.gameObject, "Yan3");
        seq.Append(smoke.DOLocalMove(new Vector3(yan3.localPosition.x + 20f, yan3.localPosition.y + 30f), 0.5f)).Join(smoke.DOScale(new Vector3(1.3f, 1.3f, 1.0f), 0.5f)).Join(smoke.GetComponent<Graphic>().DOFade(0, 0.5f));
        // The sequence plays once, so OnComplete destroys the clone about 2 s after it spawns.
        seq.SetLoops(1);

        seq.OnComplete(() =>
        {
            Destroy(clone);

        });

    }

}
