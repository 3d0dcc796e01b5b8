/*
 * Shows a window where the current infant can claim a course. Awake caches the child UI elements
 * and at once asks the server for the claim status. The reply picks one of two layouts: an
 * unclaimed layout with a live receive button that calls ReceiveCourse, or a claimed layout.
 * Images come from the OSS base URL and appear only once a texture arrives. ReceiveCourse locks
 * the button and shows a loading tip while its request runs, then saves the claimed status to
 * config on success or unlocks the button on failure.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using PriveRia;

public class UIReceiveCourse : UIBaseWindow
{
    private RawImage TitleImage;
    private RawImage DescImage;
    private Text DescText;
    /// <summary>
    /// Assigned only when the status reply reports an unclaimed course, which is also the only case
    /// where the click handler that reaches ReceiveCourse is wired.
    /// </summary>
    private Button ReceiveButton;
    private Text ReceiveButton_Text;
    private GameObject ReceiveLoading;

    private void Awake()
    {
        TitleImage = GameUtility.FindDeepChild<RawImage>(gameObject, "TitleImage");
        DescImage = GameUtility.FindDeepChild<RawImage>(gameObject, "DescImage");
        DescText = GameUtility.FindDeepChild<Text>(gameObject, "DescText");
        ReceiveButton_Text = GameUtility.FindDeepChild<Text>(gameObject, "ReceiveButton_Text");
        ReceiveLoading = GameUtility.FindDeepChild(gameObject,"UIReceiveCourse_Tip_Loading").gameObject;
        // The status query runs from Awake and not from the empty OnUIShow, so it happens once per
        // instance rather than on every show.
        GetReceiveCourseInfo();
        BtnOnClick("UIReceiveCourse_BackBtn", (btn) =>
        {
            OnUIHide();
        });
    }

    void Start()
    {
    }

    public override void OnUIShow()
    {
    }

    public override void OnUIHide()
    {
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Home);
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMainMenu);
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIReceiveCourse);
    }

    public void GetReceiveCourseInfo()
    {
        CheckReciveCourse param = new CheckReciveCourse();
        param.InfantId = GameUtility.ToInt(ConfigManager.GetInstance().obj.InfantId, 0);
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_CheckReciveCourse, param, (N) =>
        {
            // rType stays -1 unless ReturnCode is 1, so every non-success reply falls into the
            // error box below.
            int rType = -1;
            string desc = string.Empty;
            //反馈信息
            string errorMsg = N["Message"].Value;
            //返回代码。
            int returnCode = N["ReturnCode"].AsInt;
            //当前课程信息
            JSONNode courseObj = N["Data"];
            if (returnCode == 1)
            {
                int receiveType = courseObj["ReceiveType"].AsInt;
                rType = courseObj["ReceiveStatus"].AsInt;
                desc = courseObj["Description"].Value;
            }

            if (rType == -1)
            {
                // Dismissing the box also hides this window, which brings back the home and
                // main-menu windows.
                UIManager.GetInstance().ShowMessageBox("查询失败,请尝试重新登录", "确定", (go) =>
                {
                    UIManager.GetInstance().CloseMessageBox();
                    OnUIHide();
                }, false);
                return;
            }

            string url = "";
            // The description image and text are set in both states; only the title image and the
            // button differ.
            string url_desc = string.Format("{0}CourseResourcesFile/Images/AppReceiveCourse/ui-receive-description.png", HTTPClient.GetInstance().OssUrl);
            SetRawImageTexture(url_desc, DescImage);
            DescText.text = desc;
            if (rType == 0)//没领取
            {
                url = string.Format("{0}CourseResourcesFile/Images/AppReceiveCourse/ui-receive-title.png", HTTPClient.GetInstance().OssUrl);
                SetRawImageTexture(url, TitleImage);
                GameObject rButton = BtnOnClick("ReceiveButton", (btn) =>
                {
                    ReceiveCourse();
                });
                // BtnOnClick returns the button's GameObject; the Button component is cached so
                // ReceiveCourse can toggle interactable.
                ReceiveButton = rButton.GetComponent<Button>();
                ReceiveButton.interactable = true;
            }
            else
            {
                url = string.Format("{0}CourseResourcesFile/Images/AppReceiveCourse/ui-receice-title-success.png", HTTPClient.GetInstance().OssUrl);
                SetRawImageTexture(url, TitleImage);
                ReceiveButton_Text.text = "已领取";
            }
        }, true));
    }

    /// <summary>
    /// Caches the download under "tmp_images" with a name built from the RawImage's name, so the
    /// title and description images get separate entries; a null texture leaves the image untouched
    /// and hidden.
    /// </summary>
    void SetRawImageTexture(string url, RawImage rawImage)
    {
        StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(url, (tex) => {
            if (tex != null)
            {
                rawImage.texture = tex;
                rawImage.gameObject.SetActive(true);
            }
        }, null, true, "tmp_images", "receivecourse_" + rawImage.name));
    }

    void ReceiveCourse()
    {
        ReciveCourse param = new ReciveCourse();
        param.InfantId = GameUtility.ToInt(ConfigManager.GetInstance().obj.InfantId, 0);
        ReceiveLoading.SetActive(true);
        // Locking the button keeps a second claim request from being sent while this one is
        // pending.
        ReceiveButton.interactable = false;
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_ReciveCourse, param, (N) =>
        {
            ReceiveLoading.SetActive(false);
            //反馈信息
            string errorMsg = N["Message"].Value;
            //返回代码。
            int returnCode = N["ReturnCode"].AsInt;
            //当前课程信息
            JSONNode courseObj = N["Data"];
            if (returnCode == 1)
            {
                // The saved config and the button label change only after the user confirms the
                // box, not when the reply arrives.
                UIManager.GetInstance().ShowMessageBox("领取成功！", "确定", (go) =>
                {
                    ConfigManager.GetInstance().obj.CourseReceiveStatus = 1;
                    ConfigManager.GetInstance().Save();
                    ReceiveButton_Text.text = "已领取";
                    UIManager.GetInstance().CloseMessageBox();
                }, false);

            }
            else
            {
                Debug.LogError("errorMsg = " + errorMsg);
                // The button is unlocked only after the user dismisses the server's message.
                UIManager.GetInstance().ShowMessageBox(errorMsg, "确定", (go) =>
                {
                    ReceiveButton.interactable = true;
                    UIManager.GetInstance().CloseMessageBox();
                },false);
            }


        },true,string.Empty,(N)=>{
             // This extra callback resets the same state as the error branch, hiding the loading
             // tip and unlocking the button.
             ReceiveLoading.SetActive(false);
             ReceiveButton.interactable = true;
        }));
    }
}
