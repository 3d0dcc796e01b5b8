/*
 * One row of the AR category menu: it shows a cover image and, when its button is tapped, opens
 * UIARGameList for this row's level and course type. UIARGameMenu sets categoryLevel, the cover,
 * CourseType and Level on each data row, and calls destory on the blank spacer row.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using PriveRia;

public class UIARGameMenu_Item : MonoBehaviour
{

    UIARGameMenu ParentList;

    public RawImage courseImage;

    public int categoryLevel;
    public Button btn;
    public GameObject CoverImage;

    void Awake()
    {

        CoverImage = GameUtility.FindDeepChild<RawImage>(gameObject, "CoverImage").gameObject;
        courseImage = CoverImage.gameObject.GetComponent<RawImage>();
        // The listener is added only if btn was assigned. It reads categoryLevel at click time, so
        // a recycled row opens whatever level was set on it last.
        if (btn != null)
            btn.onClick.AddListener(() =>
            {

                ClassRoomManager.GetInstance().PreWindowID = WindowID.WindowID_UIARGameMenu;
                LoadARGameList(categoryLevel);
            });
    }


    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void setCourseImage(string thumb)
    {
        if (!string.IsNullOrEmpty(thumb))
        {
            // destory may have stripped the RawImage from a row now reused for data, so it is
            // added back and courseImage repointed before loading.
            if (CoverImage.GetComponent<RawImage>() == null)
            {
                courseImage = CoverImage.AddComponent<RawImage>();
            }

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

            // Uses the same medium_ to thumb_ rewrite as the course tiles, cached with an
            // "AR_Menu_" prefix.
            StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(thumb, RectCourseImageTexture, null, true, "tmp_images", "AR_Menu_", 72));
        }
        else
        {

        }
    }

    public void RectCourseImageTexture(Texture2D tex)
    {
        if (tex != null && courseImage != null)
        {
            courseImage.texture = tex;
        }
    }


    /// <summary>
    /// The statics are set before UIARGameList is shown because its Awake reads them.
    /// </summary>
    void LoadARGameList(int level)
    {
        UIARGameList.categoryLevel = level;
        UIARGameList.CourseType = CourseType;
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIARGameMenu);
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu);
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIARGameList);
    }

    public void setCourseType(int CourseType)
    {
        this.CourseType = CourseType;
    }

    public int CourseType
    {
        get;
        set;
    }
    public int Level
    {
        get;
        set;
    }

    public void setLevel(int Level)
    {
        this.Level = Level;
    }

    public void destory()
    {
        // Destroy is deferred to the end of the frame, so the components go then, not on return.
        // GetComponentsInChildren also covers the row's own RawImage.
        Destroy(gameObject.GetComponent<Button>());
        RawImage[] raws = gameObject.GetComponentsInChildren<RawImage>();
        foreach (RawImage r in raws)
        {
            Destroy(r);
        }
    }

}
