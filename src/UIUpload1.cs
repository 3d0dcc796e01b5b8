/*
 * First upload step. On show, it points ClassManager.nowId at the current classroom course and
 * copies that course's title, intro and TV thumb into ClassManager's record for it. Later steps
 * read the same record through nowId. The photo button opens UIPhoto, next moves to step 2, and
 * back returns to the AR course tab with the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using PriveRia;

// 上传作品第 1 步（WindowID_Upload1）：给当前课程作品拍照或从相册选图，下一步填写说明并上传（UIUpload2）
public class UIUpload1 : UIBaseWindow
{
    private Text title;
    private RawImage image;

    void Awake()
    {
        title = GameUtility.FindDeepChild<Text>(gameObject, "UIUpload1_Title");
        image = GameUtility.FindDeepChild<RawImage>(gameObject, "UIUpload1_Image");
        BtnOnClick("UIUpload1_PhotoBtn", OnClick);
        BtnOnClick("UIUpload1_NextBtn", OnClick);
        BtnOnClick("UIUpload1_BackBtn", OnClick);
    }

    private void OnClick(GameObject go)
    {
        if (go.name == "UIUpload1_PhotoBtn")
        {
            // 拍照或相册
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIPhoto);
        }
        else if (go.name == "UIUpload1_NextBtn")
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_Upload1);
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Upload2);
        }
        else if (go.name == "UIUpload1_BackBtn")
        {
            OnUIHide();
        }
    }

    // 作品是当前课程的：编号、标题、介绍和封面取自课程
    public override void OnUIShow()
    {
        CourseInfo course = ClassRoomManager.GetInstance().CurrCourse;
        // nowId is the shared key that UIUpload3's Item property also reads.
        ClassManager.GetInstance().nowId = GameUtility.ToInt(course.Id);
        // The title, intro and thumb are overwritten on every show. Other fields, such as ImgURL,
        // are kept from earlier steps.
        CourseInfo item = ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId);
        item.Title = course.Title;
        item.Introduce = course.Introduce;
        item.TvThumb = course.TvThumb;
        title.text = item.Title;
        if (string.IsNullOrEmpty(item.ImgURL))
        {
            // With no uploaded image yet, a placeholder texture from Resources is shown.
            image.texture = Resources.Load<Texture>("H5_Upload_top");
        }
        else
        {
            // If the download returns null, RectTexture keeps the image that was already there.
            StartCoroutine(HTTPClient.GetInstance().LoadTexture(item.ImgURL, RectTexture));
        }
    }

    private void RectTexture(Texture2D tex)
    {
        if (tex != null)
        {
            image.texture = tex;
        }
    }

    // 回到 AR 课程列表
    public override void OnUIHide()
    {
        UIManager.GetInstance().HideWindow(WindowID.WindowID_Upload1);
        // Index 2 is the AR course tab, so the menu highlights it.
        GlbUIControl.CurrentMenuIndex = 2;
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_AR);
        // The menu is shown after the AR root window.
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMainMenu);
    }
}
