/*
 * Shows award works for the current course one at a time. OnUIShow resets to the first entry and
 * asks the server for the list. RectPostMsg stores each entry's thumbnail URL and introduction in
 * a TabFile keyed by its index, and ShowAward loads that image and text. The next button steps
 * through the entries until the last one and then shows a notice.
 */
using UnityEngine;
using UnityEngine.UI;
using PriveRia;
using SimpleJSON;
using Base;

public class UIAward : UIBaseWindow
{
    private RawImage img;
    private Text intro;
    /// <summary>
    /// index is the entry being shown; count is the number of entries in the latest reply.
    /// </summary>
    private int index;
    private int count;
    Base.TabFile tab = new Base.TabFile();	//读取tab文件
    public UIAward() {  }

    void Awake()
    {
        BtnOnClick("UIAward_Back", OnClick);
        BtnOnClick("UIAward_Next", OnClick);
        intro = GameUtility.FindDeepChild<Text>(gameObject, "UIAward_Introduce");
        img = GameUtility.FindDeepChild<RawImage>(gameObject, "UIAward_Image");
    }

    void Update()
    {

    }
    private void OnClick(GameObject go)
    {
        if (go.name == "UIAward_Back")
        {
            OnUIHide();
        }
        else if (go.name == "UIAward_Next")
        {
            GetNext();
        }
    }
    public override void OnUIShow()
    {
        GetAwardWork();
        index = 0;        
        string path = "AR_Class_001_01";

        // A texture from Resources is shown at once; ShowAward replaces it when an entry's image
        // arrives.
        img.texture = Resources.Load<Texture>(path);
    }
    public override void OnUIHide()
    {
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIAward);
    }
    /// <summary>
    /// 获取数据
    /// </summary>
    public void GetAwardWork()
    {
        GetAwardWork postMsg = new GetAwardWork();
        // CourseId is sent as the current course id converted to a string.
        postMsg.CourseId = ClassRoomManager.GetInstance().CurrCourseId + string.Empty;
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_GetAwardWork, postMsg, new MsgHandler(RectPostMsg), 
            true, string.Empty, null));
    }

    /// <summary>
    ///收到数据
    /// </summary>
    private void RectPostMsg(SimpleJSON.JSONNode N)
    {
        string Message = (string)N["Message"];
        if (Message == "OK")
        {
			// The table is cleared and refilled with rows keyed "0", "1" and so on, so entries
			// from an earlier reply do not remain.
			tab.Clear();
            count = N["Data"].Count;
            for (int i = 0; i < count; i++)
            {
                
                tab.SetString(i + string.Empty, "ImgUrl", (string)N["Data"][i]["Thumb"]);
                tab.SetString(i + string.Empty, "Introduce", (string)N["Data"][i]["Introduce"]);
            }
            ShowAward();
        }

    }
    private void GetImg()
    {
        // The image for the current index loads asynchronously, and RectTexture applies it when it
        // arrives.
        StartCoroutine(HTTPClient.GetInstance().LoadTexture(tab.GetString(index + string.Empty, "ImgUrl"), RectTexture));
    }
    private void RectTexture(Texture2D tex)
    {
        img.texture = tex;
    }
    private void GetNext()
    {
        // Advances only while index is below count - 1. With 3 entries, indexes 0 to 2 are shown,
        // and a further press shows the notice.
        if (index < count-1)
        {
            index += 1;
            ShowAward();
        }
        else
        {
            UIManager.GetInstance().ShowUIBuff("已经最后一页了!");
        }
    }
    private void ShowAward()
    {
        GetImg();
        // The introduction text is set at once, while the image is still loading.
        intro.text = tab.GetString(index + string.Empty, "Introduce");
    }
}
