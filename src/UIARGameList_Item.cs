/*
 * One tile in the AR course grid: it holds a CourseInfo and opens that course's AR content when
 * tapped. UIARGameList fills it through setCourseInfo, setCourseImage and setTitle, while SetInit
 * offers a fuller setup with an id, a subtitle and a content type. The cover image is fetched
 * asynchronously and applied only if the RawImage still exists. A click records the course id and
 * this list as the previous and current window, then loads course info and shows AR through the
 * base class.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using PriveRia;

public class UIARGameList_Item : UICourseShowARBase
{

    private int Id;
    private UIARGameList ParentList;
    public RawImage courseImage;
    public Text courseTitle;
    public Text courseSubTitle;
    public int ARGameType;
    public int contentID;
    private CourseInfo courseInfo;
    void Awake()
    {
        courseImage = GameUtility.FindDeepChild<RawImage>(gameObject, "Item_CoverImage").gameObject.GetComponent<RawImage>();
        courseTitle = GameUtility.FindDeepChild<Text>(gameObject, "Item_Title").gameObject.GetComponent<Text>();
        courseSubTitle = GameUtility.FindDeepChild<Text>(gameObject, "Item_SubTitle");
    }

    // Use this for initialization
    void Start()
    {
        UIEventListener.Get(gameObject).onClick = OnClick;
    }

    // Update is called once per frame
    void Update()
    {
        // Runs the base class ShowProgress every frame while the tile is active.
        ShowProgress();
    }

    public void SetID(int id)
    {
        Id = id;
    }


    public void SetInit(UIARGameList parentList, int id, int contentId, string thumb, string courseTitel, string courseSubTitel, int contentTpye)
    {
        ParentList = parentList;
        SetID(id);
        setCourseImage(thumb);
        setARGameTitel(courseTitel);
        setARGameSubTitel(courseSubTitel);
        ARGameType = contentTpye;
        this.contentID = contentId;
    }

    public void setARGameTitel(string title)
    {
        // Null, empty and the literal text "null" all show as an empty title; setARGameSubTitel
        // applies the same rule to the subtitle.
        if (string.IsNullOrEmpty(title) || title == "null")
        {
            title = string.Empty;
            courseTitle.text = title;
        }
        else
        {
            courseTitle.text = title;
        }
    }


    public void setARGameSubTitel(string subTitle)
    {
        if (string.IsNullOrEmpty(subTitle) || subTitle == "null")
        {
            subTitle = string.Empty;
            courseSubTitle.text = subTitle;
        }
        else
        {
            courseSubTitle.text = subTitle;
        }
    }

    public void setCourseImage(string thumb)
    {
        if (!string.IsNullOrEmpty(thumb))
        {
            // Only the part before any "?" is used to get the file name, so query parameters don't
            // end up in it.
            string targetUrlParam = thumb.IndexOf("?") > -1 ? thumb.Substring(0, thumb.IndexOf("?")) : thumb;
            string thumbFileName = Path.GetFileNameWithoutExtension(targetUrlParam);

            //图片缩略图位置改变
            //重新配置
            if (thumbFileName.StartsWith("medium_"))
            {
                string fileNameTmp = thumbFileName.Substring(7, thumbFileName.Length - 7);
                fileNameTmp = "thumb_" + fileNameTmp;
                thumb = thumb.Replace(thumbFileName, fileNameTmp);
            }
    
            // Downloads into the "tmp_images" folder with a "my_collection_" prefix, and
            // RectCourseImageTexture receives the result. An empty thumb loads nothing and leaves
            // the current texture.
            StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(thumb, RectCourseImageTexture, null, true, "tmp_images", "my_collection_", 72));
        }
        else
        {

        }
    }

    public void setCourseInfo(CourseInfo courseInfo)
    {
        this.courseInfo = courseInfo;
    }
    void RectCourseImageTexture(Texture2D tex)
    {
        if (tex != null && courseImage != null)
        {
            courseImage.texture = tex;
        }
    }
    void OnClick(GameObject go)
    {
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu);
        // Needs setCourseInfo to have been called with a numeric Id; int.Parse throws on anything
        // else, before the ids below are recorded.
        int course_ID = int.Parse(courseInfo.Id);
        UIManager.GetInstance().getId = course_ID;
        ClassRoomManager.GetInstance().CurrCourseId = course_ID;
        ClassRoomManager.GetInstance().PreWindowID = WindowID.WindowID_UIARGameList;
        ClassRoomManager.GetInstance().CurrentWindowID = WindowID.WindowID_UIARGameList;
        ClassRoomManager.GetInstance().CurrentScreenOrientation = ScreenOrientation.Portrait;
        // ShowAR runs only after LoadCourseInfo signals completion.
        LoadCourseInfo(course_ID, () =>
        {
            ShowAR();
        });
    }

    public void setTitle(string title)
    {
        courseTitle.text = title;
    }
}
