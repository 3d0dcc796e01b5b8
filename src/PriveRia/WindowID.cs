/*
 * Numbers the program's windows as an int-backed enum whose explicit values run consecutively from
 * 0 to 70, giving every member one distinct number. Since an int can be cast to and from these
 * members, the numbers themselves matter, not only the names.
 */
namespace PriveRia
{
	// 窗体ID
	public enum WindowID : int
	{
		/// <summary>
		/// Zero is the enum's default, so an unassigned WindowID field or default(WindowID) reads
		/// as this member; casting an int outside 0 to 70 still yields a WindowID value, one with
		/// no named member.
		/// </summary>
		WindowID_Invaild = 0,
		/// <summary>
		/// Because each value is written out, moving lines keeps the numbers, while changing a
		/// number alters what a stored or cast int maps to.
		/// </summary>
		WindowID_MessageBox = 1,
		WindowID_Test = 2,
		WindowID_Welcome = 3,
		WindowID_Home = 4,
		WindowID_Bind = 5,
		WindowID_Register = 6,
		WindowID_Login = 7,
		WindowID_Findsec = 8,
		WindowID_Changesec = 9,
		WindowID_Kidmsg = 10,
		WindowID_AR = 11,
		WindowID_ARCreat = 12,
		WindowID_HomeWork = 13,
		WindowID_Upload1 = 14,
		WindowID_Upload2 = 15,
		WindowID_Upload3 = 16,
		WindowID_UIMainMenu = 17,
		WindowID_UIShare = 18,
		WindowID_UIPreView = 19,
		WindowID_Pic = 20,
		WindowID_UIScreen = 21,
		WindowID_UIScan = 22,
		WindowID_UIRecorder = 23,//录音
		WindowID_UIIdeaLibrary = 24,//创意库
		WindowID_LibItem = 25,//创意库的item
		WindowID_UISideLine = 26,//创意库的可爱栏
		WindowID_UIBuff = 27,//创意库筛选
        WindowID_UINews = 28,//系统消息界面
        WindowID_UIUploadRemovePic = 29,//上传照片审核界面
        WindowID_UIKidmsg_BirthdayWindow = 30,
        WindowID_UIAward = 31,//这里是我的成就，勋章界面
        WindowID_UIPhoto = 32,//绘画照片弹窗
        WindowID_UIShowType = 33,//展示列表类型名称
        WindowID_UICoursePicker = 34,//课程选择弹窗
        WindowID_UIArtWorkList = 35,//课程控制界面
        WindowID_UIPublicShow = 36,
        WindowID_UIAnimation = 37,
        WindowID_UICourseLock = 38,//购买课程解锁界面
        WindowID_ShowAnimation = 39,
        WindowID_UIAboutUS = 40,
        WindowID_UISetting = 41,
        WindowID_UIMyArtWorkList = 42,
        WindowID_UIGlobalSearch = 43,
        WindowID_UICollection = 44,
        WindowID_UIHelp = 45,
        WindowID_UIArtworkReport = 46,
        WindowID_UIComment = 47,
        WindowID_UIMessage = 48,
        WindowID_UIVideoPlayPage = 49,
        WindowID_UIARShowList = 50,
        WindowID_UIParentControl = 51,
        WindowID_UIDetailedCourse = 52,
        WindowID_UIGameMap = 53,
        WindowID_UIAddKidMsg = 54,
        WindowID_UIBoughtCourses = 55,
        WindowID_UIHomeMenu = 56,
        WindowID_UILoading = 57,
        WindowID_UIShowWebView = 58,
        WindowID_UIActivityList = 59,
        WindowID_UIAssociatedTheme = 60,
        WindowID_UIChildrenDraw = 61,
        WindowID_UIChildrensStory = 62,
        WindowID_UIChildrensStory_AR = 63,
        WindowID_UIChildrensStory_H5 = 64,
        WindowID_UIFullPreview = 65,
        WindowID_UIVersionUpgrade = 66,
        WindowID_UIReceiveCourse = 67,
        WindowID_UIReceiveCourseTips = 68,
        WindowID_UIARGameMenu = 69,
        /// <summary>
        /// Highest value is 70; a new member taking 71 keeps the sequence unbroken.
        /// </summary>
        WindowID_UIARGameList = 70
    }
}
