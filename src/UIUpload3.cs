/*
 * Third upload step. It shows the title, description and image of the ClassManager record at
 * nowId, plus that record's template background. The template button opens UIShare, back returns
 * to step 2, and publish posts the record's fields as a SaveH5Work request. On an "OK" reply it
 * saves ClassManager and confirms, then returns to the AR course tab.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using PriveRia;

// 上传作品第 3 步（WindowID_Upload3）：录音上传后显示作品和所选模板，可换模板（UIShare），发布作品
public class UIUpload3 : UIBaseWindow
{
    private Text title;
    private Text describ;
    private RawImage image;
    private Image template;

    void Awake()
    {
        title = GameUtility.FindDeepChild<Text>(gameObject, "UIUpload3_Title");
        describ = GameUtility.FindDeepChild<Text>(gameObject, "UIUpload3_Describ");
        image = GameUtility.FindDeepChild<RawImage>(gameObject, "UIUpload3_Image");
        template = GameUtility.FindDeepChild<Image>(gameObject, "UIUpload3_Template");
        BtnOnClick("UIUpload3_TemplateBtn", OnClick);
        BtnOnClick("UIUpload3_PublishBtn", OnClick);
        BtnOnClick("UIUpload3_BackBtn", OnClick);
    }

    /// <summary>
    /// The record is fetched again on each access, so every use sees the current nowId and the
    /// latest edits.
    /// </summary>
    private static CourseInfo Item
    {
        get { return ClassManager.GetInstance().GetItem(ClassManager.GetInstance().nowId); }
    }

    private void OnClick(GameObject go)
    {
        if (go.name == "UIUpload3_TemplateBtn")
        {
            // 选模板，选中后 UIShare 调 UpdateTemplate
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIShare);
        }
        else if (go.name == "UIUpload3_PublishBtn")
        {
            SaveWork();
        }
        else if (go.name == "UIUpload3_BackBtn")
        {
            OnUIHide();
        }
    }

    public override void OnUIShow()
    {
        CourseInfo item = Item;
        title.text = item.Title;
        describ.text = item.Describ;
        // With no ImgURL, the previous texture is left in place.
        if (!string.IsNullOrEmpty(item.ImgURL))
        {
            StartCoroutine(HTTPClient.GetInstance().LoadTexture(item.ImgURL, RectTexture));
        }
        UpdateTemplate();
    }

    private void RectTexture(Texture2D tex)
    {
        if (tex != null)
        {
            image.texture = tex;
        }
    }

    // 显示作品当前模板的背景（模板 1..3，没选过时用 1）
    public void UpdateTemplate()
    {
        CourseInfo item = Item;
        // 0 or a negative value becomes template 1, and that default is saved at once.
        if (item.TemplateId < 1)
        {
            item.TemplateId = 1;
            ClassManager.GetInstance().Save();
        }
        // For example, TemplateId 2 loads "Res/H5_BG_002". A missing sprite makes this null.
        template.sprite = Resources.Load("Res/H5_BG_00" + item.TemplateId, typeof(Sprite)) as Sprite;
    }

    // 发布作品
    private void SaveWork()
    {
        CourseInfo item = Item;
        SaveH5Work req = new SaveH5Work();
        // The course id comes from UIManager.getId, not from the record. The numeric fields are
        // sent as strings.
        req.CourseId = UIManager.GetInstance().getId + "";
        req.InfantId = ConfigManager.GetInstance().obj.InfantId;
        req.VideoURL = item.VideoURL;
        req.AudioURL = item.AudioURL;
        req.ImgURL = item.ImgURL;
        req.Describ = item.Describ;
        req.MusicId = item.MusicId + "";
        req.TemplateId = item.TemplateId + "";
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_SaveH5Work, req, RecvSaveWork));
    }

    private void RecvSaveWork(JSONNode N)
    {
        // Success is judged only by a Message of "OK". Anything else shows a failure box and saves
        // nothing.
        if ((string)N["Message"] != "OK")
        {
            UIManager.GetInstance().ShowMessageBox("提交失败！");
            return;
        }
        ClassManager.GetInstance().Save();
        UIManager.GetInstance().ShowMessageBox("发布成功！", "确定", go =>
        {
            UIManager.GetInstance().CloseMessageBox();
            UIManager.GetInstance().HideWindow(WindowID.WindowID_Upload3);
            // Index 2 returns the menu to the AR course tab.
            GlbUIControl.CurrentMenuIndex = 2;
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_AR);
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMainMenu);
        });
    }

    // 回到第 2 步
    public override void OnUIHide()
    {
        // Going back only swaps step 3 for step 2, and the record keeps its edits.
        UIManager.GetInstance().HideWindow(WindowID.WindowID_Upload3);
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Upload2);
    }
}
