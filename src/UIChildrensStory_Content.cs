/*
 * A cell in the children's story list. InitItem stores the parent grid, the index and the id,
 * labels the cell with a two-digit number and the name, downloads a thumbnail named by the course
 * id and shows or hides the lock icons. A click plays a click sound, and 0.2 seconds later writes
 * the course id into the UIManager and ClassRoomManager singletons. An unlocked cell then opens
 * the detailed course window. A locked cell picks a hint sound from the lock state of the cells
 * under the same grid, asks the parent UIChildrensStory to show the unlock view, and plays that
 * hint.
 */
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using PriveRia;
using System.IO;

public sealed class UIChildrensStory_Content : MonoBehaviour
{
    private RawImage coverImage;
    private Text storyName;

    private int courseId;
    private bool courseIsUnLock;    // 课程解锁状态！
    /// <summary>
    /// Zero-based position in the list; used for the visible number and to find the previous cell
    /// among the grid's children.
    /// </summary>
    private int courseIndex;
    /// <summary>
    /// The grid whose children are searched when a locked cell is clicked; null until InitItem
    /// runs.
    /// </summary>
    private GameObject Parent_Grid;

    #region UnityEngine
    void Awake()
    {
        this.courseId = 0;

        this.coverImage = GameUtility.FindDeepChild<RawImage>(gameObject, "coverImage");
        this.storyName = GameUtility.FindDeepChild<Text>(gameObject, "storyName");
    }

    // Use this for initialization
    void Start()
    {
        UIEventListener.Get(gameObject).onClick = this.ChildClickEvent;
    }

    // Update is called once per frame
    void Update()
    {
    }
    #endregion

    /// <summary>
    /// Initializes the item.
    /// </summary>
    public void InitItem(GameObject parentGo, int index, int courseId, string Name, string urlString, int isSaveH5Work)
    {
        // Only 0 and 1 set the flag. Any other value leaves the field unchanged, which on a fresh
        // component means false, so the cell shows as locked.
        if (isSaveH5Work == 1 || isSaveH5Work == 0)
        {
            // 如果课程解锁则为true，如果课程未解锁即为false。
            this.courseIsUnLock = true;
        }
        
        this.Parent_Grid = parentGo;

        // courseIndex must be set before setStoryName, which reads it for the number prefix.
        this.courseIndex = index;

        this.SetID(courseId);
        this.setStoryName(Name);
        this.setCoverImage(courseId);
        this.setCourseUnLock();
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
        // Index 0 gives "01 name" and index 9 gives "10 name"; the "00" format pads the number to
        // at least two digits.
        this.storyName.text = (this.courseIndex + 1).ToString ("00") + " " + name;
    }

    /// <summary>
    /// Sets the cover image.
    /// </summary>
    public void setCoverImage(int coverID)
    {
        // Built from the OSS base URL and the course id under AppCourseThumbs/portrait, so the
        // string is never empty here.
        string url = string.Format("{0}CourseResourcesFile/Images/AppCourseThumbs/portrait/{1}.png", HTTPClient.GetInstance().OssUrl, coverID);

        if (!string.IsNullOrEmpty(url))
        {
            string path = (url.IndexOf("?") > -1) ? url.Substring(0, url.IndexOf("?")) : url;
            string filename = Path.GetFileNameWithoutExtension(path);

            // A name starting with medium_ has that prefix swapped for thumb_, so medium_ab
            // becomes thumb_ab. Replace changes every occurrence of the old name anywhere in the
            // URL.
            if (filename.StartsWith("medium_"))
            {
                string newFileName = filename.Substring(7, (filename.Length - 7));
                newFileName = "thumb_" + newFileName;
                url = url.Replace(filename, newFileName);
            }

            StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(url, (Texture2D tex) =>
                {
                    RectCoverImageTexture(tex);
                }, null, true, "tmp_images", "childrens_stories_", 72));
        }
    }

    /// <summary>
    /// Sets the cover image texture.
    /// </summary>
    void RectCoverImageTexture(Texture2D tex)
    {
        // Ignores a null texture, and ignores the case where the RawImage is gone before the
        // download finishes.
        if (tex != null && this.coverImage != null)
        {
            this.coverImage.texture = tex;
        }
    }

    /// <summary>
    /// Sets the course lock display.
    /// </summary>
    void setCourseUnLock ()
    {
        // Both lock visuals are looked up on each call and always switched together, following
        // courseIsUnLock.
        GameObject bookLockBg = GameUtility.FindDeepChild(gameObject, "bookLockBg").gameObject;
        GameObject bookLock = GameUtility.FindDeepChild(gameObject, "bookLock").gameObject;

        // 判断课程是否解锁.!
        if (this.courseIsUnLock)
        {
            bookLockBg.SetActive(false);
            bookLock.SetActive(false);
        }
        else
        {
            bookLockBg.SetActive(true);
            bookLock.SetActive(true);
        }
    }

    /// <summary>
    /// Raises the click event event.
    /// </summary>
    /// <param name="button">Button.</param>
    void ChildClickEvent(GameObject button)
    {
        // 1. 播放点击音效 .!
        this.PlayBgAudioByClick();

        // 2. 切换到播放课程的界面 .!
        StartCoroutine(GameUtility.DelayToInvokeDo(()=>
            {
                // This runs after the 0.2 second delay, once the click sound has started.
                // pathAudio stays empty in the unlocked branch, so no hint sound plays there.
                string pathAudio = string.Empty;
                UIManager.GetInstance().getId = courseId;

                ClassRoomManager.GetInstance().CurrCourseId = courseId;
                ClassRoomManager.GetInstance().PreWindowID = WindowID.WindowID_UIChildrensStory;

                // Unlocked: the detailed course window is opened after the course id has been
                // stored in both singletons.
                if (this.courseIsUnLock)
                {
                    // 进入语音课程详细介绍状态 .!
                    UIDetailedCourse detailedCourse = UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIDetailedCourse) as UIDetailedCourse;
                }
                else
                {
                    // The true argument includes inactive children, so hidden cells count too. The
                    // array follows hierarchy order, and the index lookup below relies on that
                    // order matching courseIndex.
                    UIChildrensStory_Content[] unityObj = Parent_Grid.GetComponentsInChildren<UIChildrensStory_Content>(true);


                    // If no cell at all is unlocked, Course_UnLock_All is chosen. Otherwise the
                    // previous cell decides: if it is unlocked, this is the next course to open
                    // (Course_UnLock_Next); if not, Course_UnLock.
                    if (!unityObj.Any(x => x.courseIsUnLock))
                    {
                        pathAudio = "Course_UnLock_All";
                    }
                    else
                    {
                        int courseIndexTmp = this.courseIndex - 1;
                        // The index is clamped to 0 so the first cell checks itself, and since it
                        // is locked that yields Course_UnLock. Example: courseIndex 3 checks
                        // unityObj[2].
                        courseIndexTmp = (courseIndexTmp < 0) ? 0 : courseIndexTmp;
                        if (unityObj[courseIndexTmp].courseIsUnLock)
                        {
                            pathAudio = "Course_UnLock_Next";
                        }
                        else
                        {
                            pathAudio = "Course_UnLock";
                        }
                    }

                    // The chosen name becomes a .wav URL under CourseResourcesFile/Sound on the
                    // OSS base.
                    pathAudio = string.Format("{0}CourseResourcesFile/Sound/{1}.wav", HTTPClient.GetInstance().OssUrl, pathAudio);

                    // The parent window is found by walking up the hierarchy; it is given this
                    // cell's course id.
                    UIChildrensStory uiElementSparkleSound = this.GetComponentInParent<UIChildrensStory>();
                    uiElementSparkleSound.showUnlock(this.courseId);
                }

                if(!string.IsNullOrEmpty(pathAudio))
                {
                    this.PlayBgAudioByCourse(pathAudio);
                }
        }, 0.2f));
    }

    /// <summary>
    /// 播放课程提示音 .!
    /// </summary>
    void PlayBgAudioByCourse(string audioPath)
    {
        // Whatever is already playing is stopped first, so the hint does not overlap the click
        // sound.
        BgAudioManager audioManager = BgAudioManager.getInstance();
        audioManager.StopPlayAudio();
        audioManager.PlayNetWorkFile(audioPath, false);
    }

    /// <summary>
    /// 播放点击音效.!
    /// </summary>
    void PlayBgAudioByClick()
    {
        string urlPath = string.Empty;
        // The click sound is fetched from the network each time, from the same Sound folder as the
        // hints.
        urlPath = string.Format("{0}CourseResourcesFile/Sound/Click.wav", HTTPClient.GetInstance().OssUrl);

        BgAudioManager audioManager = BgAudioManager.getInstance();
        audioManager.StopPlayAudio();
        audioManager.PlayNetWorkFile(urlPath, false);
    }
}
