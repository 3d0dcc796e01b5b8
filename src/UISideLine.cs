using UnityEngine;
using PriveRia;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
public class UISideLine : UIBaseWindow
{
	[HideInInspector]
	public GlobalControl glb_Control;
    [HideInInspector]
    public GlbUIControl glbui_Control;
	public Text kidName;
	public Text kidBirthday;
    public Image sexId;

    GameObject BadgeBg;
    Text BadgeNumber;
 
	public static WindowID   myLastWindowID;
    private string json;

    RawImage userIcon;
    
    public GameObject commentTipsImage;
    public GameObject settingTipsImage;
    public GameObject showTipsImage;
    public UISideLine() : base(WindowChangeAnimation.Show)
    {
    
    }


    //当界面触发时调用

    void Start()
    {
        ConfigManager.GetInstance().GetAccount(this, () =>
          {
              SetKidInfo();
          }, true);

        UIMainMenu mainMenu = (UIMainMenu)UIManager.GetInstance().GetGameWindow(PriveRia.WindowID.WindowID_UIMainMenu);
        if (mainMenu)
        {
            mainMenu.ShowMenuGuide();
        }
    }

    //当选取的设备方向发生改变时进行更新
    void Update()
	{
		if (Screen.orientation != ScreenOrientation.Portrait)
		{
			Screen.orientation = ScreenOrientation.Portrait; // 将屏幕固定为竖屏
		}
	}
    void Awake()
    {
        userIcon = GameUtility.FindDeepChild<RawImage>(this.gameObject, "UISideLIne_UserIcon");


        glb_Control = GameObject.Find("UIManager").GetComponent<GlobalControl>();
        glbui_Control = GameObject.Find("UIManager").GetComponent<GlbUIControl>();

        BadgeBg = GameUtility.FindDeepChild(this.gameObject,"BadgeBg").gameObject;
        BadgeNumber = GameUtility.FindDeepChild<Text>(this.gameObject,"BadgeNumber");

        BtnOnClick("UISideLine_Setting", this.OnClick);
        BtnOnClick("UISideLine_MyCollection", this.OnClick);
        BtnOnClick("UISideLine_MyShowList", this.OnClick);
        BtnOnClick("UISideLine_ShowList", this.OnClick);
        BtnOnClick("UISideLine_QiaoSi", this.OnClick);
        BtnOnClick("UISideLine_MyComment", this.OnClick);
        BtnOnClick("UISideLine_MessageBtn", this.OnClick);
        BtnOnClick("Button_EditInfo", this.OnClick);
        BtnOnClick("UISideLine_Help", this.OnClick);
        BtnOnClick("Button_avatar", OnClick);
        BtnOnClick("UISideLine_BackBtn", OnClick);
        BtnOnClick("Button_Back", OnClick);
    }


    void OnClick(GameObject go)
    {

        if (go.name == "UISideLine_MyShowList")
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMyArtWorkList,null);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UISideLine,null);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu,null);
        }
        else if (go.name == "UISideLine_ShowList")
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIArtWorkList,null);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UISideLine,null);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu,null);
        }
        else if (go.name == "UISideLine_MyCollection")
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UICollection,null);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UISideLine,null);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu,null);
        }
        else if (go.name == "UISideLine_MyComment")
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIComment,null);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UISideLine,null);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu,null);
        }
        else if (go.name == "UISideLine_Setting")
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UISetting,null);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UISideLine,null);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu,null);
        }
        else if (go.name == "Button_EditInfo")
        {   
            this.changeInfoBtnClicked();
        }
        else if (go.name == "UISideLine_MessageBtn")
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMessage,null);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UISideLine,null);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu,null);
        }
        else if (go.name == "UISideLine_QiaoSi")
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIBoughtCourses,null);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UISideLine,null);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu,null);
        }
        else if (go.name == "Button_Back")
        {   

            UIManager.GetInstance().HideWindow(WindowID.WindowID_UISideLine, null);

            UILoading loading = (UILoading)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UILoading, null);
            loading.ShowLoading(WindowID.WindowID_UIHomeMenu, 0.8f, ScreenOrientation.LandscapeLeft, false, null);
        }
        else if (go.name == "UISideLine_Help")
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIHelp,null);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UISideLine,null);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu,null);
        }
        else if (go.name == "Button_avatar"){
            this.changeInfoBtnClicked();
        }
        //课程领取入口
        else if (go.name== "UISideLine_OpenCourseGrif") {
			UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIReceiveCourse, null);
			UIManager.GetInstance().HideWindow(WindowID.WindowID_UISideLine, null);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu, null);
        }
        else if(go.name == "UISideLine_BackBtn"){
            OnUIHide();
        }
    }
    public override void OnUIShow()
    {
        glb_Control.isUISideLine = true;
        Debug.Log("OnUIShow");
    }

    public void SetKidInfo()
    {
        this.setUserIcon(ConfigManager.GetInstance().obj.KidAvatar);


        kidName.text = ConfigManager.GetInstance().obj.KidName;

        string date = ConfigManager.GetInstance().obj.KidBirthday;
        print("生日为---" + date);
        if (date != String.Empty)
        {
            kidBirthday.text = date.Substring(5);
        }
        
        TimeSpan ts = date != String.Empty ? DateTime.Now - Convert.ToDateTime(date) : TimeSpan.Zero;
        if(ConfigManager.GetInstance().obj.UnReadMsgCount > 0){
            BadgeBg.SetActive(true);
            if(ConfigManager.GetInstance().obj.UnReadMsgCount > 99){
                BadgeNumber.text = "99+";
            }else{
                BadgeNumber.text = ConfigManager.GetInstance().obj.UnReadMsgCount +"";
            }
            
        }else{
            BadgeBg.SetActive(false);
            BadgeNumber.text = "0"; 
        }

        if(ConfigManager.GetInstance().obj.UnReadCommentCount > 0){
            commentTipsImage.SetActive(true);
        }else{
            commentTipsImage.SetActive(false);
        }

        if(ConfigManager.GetInstance().obj.IsHasNewVersion){
            settingTipsImage.SetActive(true);
        }else{
            settingTipsImage.SetActive(false);
        }

        if(ConfigManager.GetInstance().obj.UnReadCreativeLibraryCount > 0){
            showTipsImage.SetActive(true);
        }else{
            showTipsImage.SetActive(false);
        }
    }


    public bool ExistNumber()
    {


        if (ConfigManager.GetInstance().obj.Phone == String.Empty)
        {
            return false;
        }
        else
        {
            return true;
        }
    }
    public void setUserIcon(string thumb)
    {
        if (string.IsNullOrEmpty(thumb))
        {
            if (ConfigManager.GetInstance().obj.KidGenderValue == 2)
            {
                thumb = HTTPClient.GetInstance().Url + "Static/DefaultAvatar/avatar_women_up.png";
            }
            else
            {
                thumb = HTTPClient.GetInstance().Url + "Static/DefaultAvatar/avatar_men_up.png";
            }
        }
        StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(thumb,
        RectUserIconTexture,
        null,
        true, "tmp_images", "my_avatar_", 72));
    }

    void RectUserIconTexture(Texture2D tex)
    {
        if (tex != null && userIcon != null)
        {
            userIcon.texture = tex;
        }
    }

    private void changeInfoBtnClicked()
    {
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Kidmsg,null);
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UISideLine,null);
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu,null);
    }


	private void loadReceiveCourseItem()
	{
		if (ConfigManager.GetInstance().obj.CourseReceiveStatus == -1
			|| ConfigManager.GetInstance().obj.CourseReceiveStatus == 0)
		{
            if (ConfigManager.GetInstance().obj.AccountId != "57")
            {
                string ossUrl = HTTPClient.GetInstance().OssUrl;

                string strreceiveUrl = string.Format("{0}CourseResourcesFile/Images/AppReceiveCourse/sideline-banner.png", ossUrl);

                StartCoroutine(AssetLoader.DownloadAsset<Texture2D>(strreceiveUrl, (Texture2D texture) =>
                {

                    if (texture != null)
                    {
                        GameObject UISideLine_CourseGrif = GameUtility.FindDeepChild(gameObject, "UISideLine_CourseGrif").gameObject;

                        RawImage bg = GameUtility.FindDeepChild<RawImage>(UISideLine_CourseGrif, "UISideLine_OpenCourseGrif_Bg");

                        bg.texture = texture;

                        UISideLine_CourseGrif.SetActive(true);

                        BtnOnClick("UISideLine_OpenCourseGrif", this.OnClick);
                    }
                }, null, true, "tmp_images", "receivecourse_", 1));
            }
        }
	}

    //当界面消失时调用
    public override void OnUIHide()
    {
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Home,null);
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMainMenu,null);
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UISideLine,null);
    }


    void OnSwipe( SwipeGesture gesture)
    {
        Vector2 move            = gesture.Move;    // movement delta in pixels between Start and End points
        float velocity          = gesture.Velocity; // velocity of the movement, in inches per second
        FingerGestures.SwipeDirection direction = gesture.Direction;
        if (direction == FingerGestures.SwipeDirection.Down )
        {
            
        }
        else if (direction == FingerGestures.SwipeDirection.Right)
        {
            this.OnUIHide();
        }
    }
}
