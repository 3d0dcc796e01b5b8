/*
 * A list cell for an AR children's story. InitItem records the course id and level, and then takes
 * one of two paths: it either shows the name and starts downloading a portrait thumbnail named
 * after the course id, or it shows the lock overlay with the name. Clicking an unlocked cell
 * writes the course id, both window ids and portrait orientation into the UIManager and
 * ClassRoomManager singletons, then calls LoadCourseInfo and opens the AR view from its callback.
 * Clicking a locked cell shows a toast naming the level the player must reach. ShowProgress runs
 * every frame.
 */
using System;
using System.IO;

using UnityEngine;
using UnityEngine.UI;

using PriveRia;
using PriveRia.StarModule;

using Aliyun.OSS;

using Child;

using Assets.Scripts.GameCore.AR;
using Assets.Scripts.UIModule;

public sealed class UIChildrensStory_AR_Content : UICourseShowARBase
{
    private RawImage coverImage;
    private Text storyName;
    private GameObject storyLockBg;
    private Text storyLockName;

    private int courseId;
    private int courseLevel;
    /// <summary>
    /// Set only by InitItem; until InitItem runs it is false, so a click takes the locked branch.
    /// </summary>
    private bool CourseIsUnLock;

    #region UnityEngine
    void Awake()
    {
        this.courseId = 0;

        this.coverImage = GameUtility.FindDeepChild<RawImage>(gameObject, "coverImage");
        this.storyName = GameUtility.FindDeepChild<Text>(gameObject, "storyName");
        this.storyLockBg = GameUtility.FindDeepChild(gameObject, "storyLockBg").gameObject;
        // Searched under storyLockBg rather than the whole cell, so storyLockBg must be found
        // first.
        this.storyLockName = GameUtility.FindDeepChild<Text>(storyLockBg, "storyLockName");
    }

    // Use this for initialization
    void Start()
    {
        // Assigning with = replaces any onClick delegate already on this object's listener.
        UIEventListener.Get(gameObject).onClick = this.ChildClickEvent;
    }

    // Update is called once per frame
    void Update()
    {
        this.ShowProgress();
    }
    #endregion

    /// <summary>
    /// Initializes the item.
    /// </summary>
    public void InitItem(int courseId, string Name, string urlString, int isUnLock, int courseLevel)
    {
        this.courseLevel = courseLevel;

        this.SetID(courseId);

        // Only exactly 1 counts as unlocked; 0, 2 or any other value takes the locked branch. The
        // cover image is requested only for unlocked cells, so a locked cell keeps the prefab's
        // texture.
        if (isUnLock == 1)
        {
            this.setStoryName(Name);
            this.setCoverImage(courseId);

            this.storyLockBg.SetActive(false);

            CourseIsUnLock = true;
        }
        else
        {
            this.storyLockBg.SetActive(true);
            this.storyLockName.text = Name;
            CourseIsUnLock = false;
        }
    }

    /// <summary>
    /// Sets the ID.
    /// </summary>
    public void SetID(int id)
    {
        this.courseId = id;
    }

    /// <summary>
    /// Gets the ID.
    /// </summary>
    public int GetID()
    {
        return this.courseId;
    }

    /// <summary>
    /// set story name.
    /// </summary>
    public void setStoryName(string name)
    {
        this.storyName.text = name;
    }

    /// <summary>
    /// Sets the cover image.
    /// </summary>
    public void setCoverImage(int coverID)
    {
        // The thumbnail is named by the course id: for id 12 the URL ends in
        // ARThumbs/portrait/12.png after the OSS base URL.
        string url = string.Format("{0}CourseResourcesFile/Images/ARThumbs/portrait/{1}.png", HTTPClient.GetInstance().OssUrl, coverID);
        if (!string.IsNullOrEmpty(url))
        {
            string path = (url.IndexOf ("?") > -1) ? url.Substring (0, url.IndexOf ("?")) : url;
            string filename = Path.GetFileNameWithoutExtension(path);

            if (filename.StartsWith("medium_"))
            {
                string newFileName = filename.Substring(7, (filename.Length - 7));
                newFileName = "thumb_" + newFileName;
                url = url.Replace(filename, newFileName);
            }
            // The downloaded texture reaches the cell through RectCoverImageTexture; it is cached
            // under tmp_images with the childrens_stories_ar_ prefix.
            StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(string.Format("{0}CourseResourcesFile/Images/ARThumbs/portrait/{1}.png", HTTPClient.GetInstance().OssUrl, coverID), (Texture2D tex) =>
                {
                    RectCoverImageTexture(tex);
                }, null, true, "tmp_images", "childrens_stories_ar_", 72));
        }
    }

    /// <summary>
    /// Sets the cover image texture.
    /// </summary>
    void RectCoverImageTexture(Texture2D tex)
    {
        // Skips a null texture from a failed download, and also skips the case where the RawImage
        // is missing or destroyed by the time the coroutine ends.
        if (tex != null && this.coverImage != null)
        {
            this.coverImage.texture = tex;
        }
    }

    /// <summary>
    /// Raises the click event event.
    /// </summary>
    /// <param name="button">Button.</param>
    void ChildClickEvent(GameObject button)
    {
        if (CourseIsUnLock)
        {
            // The singletons are filled before LoadCourseInfo runs, so anything that reads
            // CurrCourseId or the window ids during loading sees this course. PreWindowID and
            // CurrentWindowID both point at the AR story list.
            UIManager.GetInstance().getId = courseId;

            ClassRoomManager.GetInstance().CurrCourseId = courseId;
            ClassRoomManager.GetInstance().PreWindowID = WindowID.WindowID_UIChildrensStory_AR;
            ClassRoomManager.GetInstance().CurrentWindowID = WindowID.WindowID_UIChildrensStory_AR;
            ClassRoomManager.GetInstance().CurrentScreenOrientation = ScreenOrientation.Portrait;

            LoadCourseInfo(courseId, () =>
                {
                    // to open.!
                    ShowAR();
                });
        }
        else
        {
            string level = string.Empty;

            // Levels 1 to 6 each map to a label. Any other value leaves level empty, and the toast
            // is then formatted without a level.
            switch (courseLevel)
            {
                case 1:
                    level = "一级";
                    break;
                case 2:
                    level = "二级";
                    break;
                case 3:
                    level = "三级";
                    break;
                case 4:
                    level = "四级";
                    break;
                case 5:
                    level = "五级";
                    break;
                case 6:
                    level = "六级";
                    break;
            }

            Toast toast = Toast.GetInstance(string.Format("请先解锁神笔童画{0}课程", level));
            toast.DisplayUnityToast("Canvas", 3f, string.Empty, -400f);
        }
    }
}
