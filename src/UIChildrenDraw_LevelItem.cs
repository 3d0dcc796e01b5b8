/*
 * One tile in the drawing-course level picker. UIChildrenDraw calls initLevelItem to give it a
 * level, a lock state and the shared unlock panel. A click stores course type 1 and this level in
 * ClassRoomManager, then either opens the story window or shows the unlock panel titled with the
 * level number.
 */
using UnityEngine;
using System;
using PriveRia;
using DG.Tweening;
using UnityEngine.UI;

public class UIChildrenDraw_LevelItem : UIBaseWindow
{
    public RawImage LevelCover;
    [HideInInspector]
    public int level;
    [HideInInspector]
    public bool isUnlocked;

    private GameObject parentUnlockPanelObj;


    void Awake()
    {
        this.isUnlocked = false;
    }

    // Use this for initialization
    void Start()
    {
        // The click handler is attached only when none is set, which leaves any handler bound
        // elsewhere in place.
        if (UIEventListener.Get(this.gameObject).onClick == null)
        {
            UIEventListener.Get(this.gameObject).onClick = bindClickEvent;
        }



    }

    public void initLevelItem(int _level, bool _isUnlocked, GameObject _parentUnlockPanelObj)
    {
        // 解锁了的关卡图片路径： portrait/course_draw_train_level_x.png

        this.level = _level;
        this.isUnlocked = _isUnlocked;
        this.parentUnlockPanelObj = _parentUnlockPanelObj;

    }
    /// <summary>
    /// Only unlocked levels get a URL, for example level 3 →
    /// {OssUrl}CourseResourcesFile/CourseLevelFile/portrait/course_draw_train_level_3.png. The
    /// cover is replaced only when a non-null texture comes back.
    /// </summary>
    public void SetCover()
    {
        var levelUrl = string.Empty;
        if (isUnlocked)
        {
            levelUrl = string.Format("{0}CourseResourcesFile/CourseLevelFile/portrait/course_draw_train_level_{1}.png",
                PriveRia.HTTPClient.GetInstance().OssUrl, level);
        }

        StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(levelUrl, (tex) =>
        {
            if (tex != null)
            {
                LevelCover.texture = tex;
            }
        }, null, true, "tmp_images", "coursedraw_train_level_", 72));

    }

    public void bindClickEvent(GameObject button)
    {
        BgAudioManager.getInstance().StopPlayAudio();
        ClassRoomManager.GetInstance().CurrCourseType = 1;
        // These values are read later by the story window and by UnLockCourseByCode in
        // UIChildrenDraw.
        ClassRoomManager.GetInstance().CurrCourseLevel = this.level;

        if (isUnlocked)
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIChildrenDraw);
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIChildrensStory);
        }
        else
        {
            var LevelText = GameUtility.FindDeepChild<Text>(parentUnlockPanelObj, "UIChildrenDraw_UnlockPanel_Title");
            // Level 2 gives "【神笔童画2级】".
            LevelText.text = String.Format("【神笔童画{0}级】", level);
            parentUnlockPanelObj.SetActive(true);
        }
    }
}
