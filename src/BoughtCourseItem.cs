/*
 * Drives one level card in the bought-courses list. initLevelItem stores the course type, level,
 * purchase flag and shared unlock panel, then fills the name, the state text and the lock icon.
 * Clicking an unbought card writes its type and level into ClassRoomManager as the current course
 * and opens the unlock panel, titled with the level name; bought cards ignore clicks.
 * initLevelItem must run before any click, since the click handler uses the stored panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PriveRia;

/// <summary>
/// 已购课程的级别卡片（UIBoughtCourses 的 "BoughtCourseItem" 预制体）
/// 未购买的级别点击后打开兑换码解锁面板
/// </summary>
public class BoughtCourseItem : MonoBehaviour
{
    private int courseType;    // 0敲思   1随机点读
    private int level;
    private bool isBuy;
    private GameObject unlockPanel;

    private Text levelName;
    private Text buyState;
    private GameObject lockImage;

    void Awake()
    {
        levelName = GameUtility.FindDeepChild<Text>(gameObject, "BoughtCourseItem_Name");
        buyState = GameUtility.FindDeepChild<Text>(gameObject, "BoughtCourseItem_State");
        lockImage = GameUtility.FindDeepChild(gameObject, "BoughtCourseItem_Lock").gameObject;
        UIEventListener.Get(gameObject).onClick = OnItemClick;
    }

    public void initLevelItem(int courseType, int level, bool isBuy, GameObject unlockPanel)
    {
        this.courseType = courseType;
        this.level = level;
        this.isBuy = isBuy;
        this.unlockPanel = unlockPanel;

        levelName.text = LevelName();
        buyState.text = isBuy ? "已购买" : "未解锁";
        lockImage.SetActive(!isBuy);
    }

    // 级别名称：敲思课程同课程地图，随机点读同神笔童画
    private string LevelName()
    {
        // Any course type other than 1 falls through to the level table below.
        if (courseType == 1)
        {
            return String.Format("神笔童画{0}级", level);
        }
        switch (level)
        {
            case 1:
                return "创客启蒙1";
            case 2:
                return "创客启蒙2";
            case 3:
                return "头脑风暴1";
            case 4:
                return "头脑风暴2";
            case 5:
                return "优选思维1";
            case 6:
                return "优选思维2";
        }
        // Levels outside 1 to 6 get a generic name, e.g. level 7 gives "7级".
        return String.Format("{0}级", level);
    }

    // 未购买：记下要解锁的课程类型和级别，打开兑换码面板
    private void OnItemClick(GameObject go)
    {
        if (isBuy)
        {
            return;
        }
        ClassRoomManager.GetInstance().CurrCourseType = courseType;
        ClassRoomManager.GetInstance().CurrCourseLevel = level;
        Text title = GameUtility.FindDeepChild<Text>(unlockPanel, "UIBoughtCourses_UnlockPanel_Title");
        title.text = String.Format("【{0}】", LevelName());
        unlockPanel.SetActive(true);
    }
}
