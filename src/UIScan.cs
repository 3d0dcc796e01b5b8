/*
 * Runs an AR scan screen that keeps re-triggering camera autofocus, loops a scan-bar tween while
 * shown, and posts a scanned course code to the server. SendCard passes RectPostMsg as the
 * response handler. The isSend flag blocks repeat sends until that handler finishes or OnUIShow
 * clears it. When the server accepts a valid course, a prompt lets the user open that course
 * through a loading window. The back button, a right swipe and a successful scan all close the
 * screen through OnUIHide. OnUIHide shows the window chosen with SetReturnWindow.
 */
using UnityEngine;
using System.Linq;
using DG.Tweening;
using EasyAR;
using PriveRia;

//AR扫描
public class UIScan : UIBaseWindow {

    public Transform bar;
    private bool isMove = false;
    private bool isSend = false;

    //关闭该界面时，是否显示首页菜单
    private bool isShowHomeMenuTab = false;

    int int_Item = 1;

    //返回界面ID，默认返回AR主界面
    WindowID returnWindow = WindowID.WindowID_AR;

	// Use this for initialization
	void Start () {
        BtnOnClick("ScreenBack", OnClick);
        // Autofocus fires once at start and then every 2 seconds. The method is found by its name
        // string, so renaming Triggerauto breaks this call.
        InvokeRepeating("Triggerauto", 0f, 2f);
	}

	// Update is called once per frame
	void Update () {

		// Holding the mouse button or a touch refocuses every frame, on top of the 2-second timer.
		if (Input.GetMouseButton (0)) {
			Triggerauto();
		}
	}


    void Triggerauto()
    {
		// Only the first camera device behaviour gets the focus request.
		ARBuilder.Instance.CameraDeviceBehaviours[0].SetFocusMode(CameraDeviceBaseBehaviour.FocusMode.Triggerauto);

    }


    private void OnClick(GameObject go)
    {
        if (go.name == "ScreenBack")
        {
            OnUIHide();
        }
    }


    public void MoveToTarget()
    {
        // Existing tweens on bar restart before the new looping move is added.
        bar.DORestart(true);
        // Slides the bar to local y -125 over 3 seconds, then jumps back and repeats with no end
        // (-1 loops).
        bar.DOLocalMove(new Vector3(0f, -125, 0f), 3f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Restart);
    }

    public override void OnUIShow()
    {
        
        CanInvokeUpdateCheck = false;
        isMove = true;
        isSend = false;
        MoveToTarget();
    }

    public override void OnUIHide()
    {
        // Unless SetReturnWindow was called first, the AR main window (the default returnWindow)
        // is shown.
        UIManager.GetInstance().ShowWindow(returnWindow);
        if (isShowHomeMenuTab)
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMainMenu);
        }
        GameUtility.OpenARCamera(false);


        // Pausing keeps the bar's tweens around, so the next OnUIShow can restart them.
        bar.DOPause();
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIScan);
    }

    public void SendCard(string code)
    {
        // The guard drops every scan after the first until the response is handled.
        if (isSend)
            return;
        isSend = true;

        PriveRia.ScanCourseCard data = new ScanCourseCard();

        data.InfantId = ConfigManager.GetInstance().obj.InfantId;
        data.CourseCode = code;

        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_ScanCourseCard, data, new MsgHandler(RectPostMsg), true, string.Empty, null,API_VER.VER_11));
    }

    private void RectPostMsg(SimpleJSON.JSONNode N)
    {
        Debug.LogError(N);

        string message = (string)N["Message"];
        if (message == "OK")
        {
            string InfantId = (string)N["Data"]["InfantId"];
            string CourseId = (string)N["Data"]["CourseId"];
            string CourseTitle = (string)N["Data"]["CourseTitle"];
            string CourseLevel = (string)N["Data"]["CourseLevel"];

            Debug.Log("RectPostMsgOK:" + InfantId);
            int courseId = 0;
            int courseLevel = 4;
            // If CourseId is not a number, TryParse leaves courseId at 0, so no course prompt is
            // shown.
            int.TryParse(CourseId, out courseId);
            // A level of 4 is passed as the fallback value for the conversion.
            courseLevel = GameUtility.ToInt(CourseLevel, courseLevel);

            // The scanner closes before the prompt, so the prompt appears over the return window.
            OnUIHide();
            
            if (courseId > 0)
            {
                string content = string.Format("快来学习课程\n【{0}】吧", CourseTitle);
                //弹窗提示
                UIManager.GetInstance().ShowMessageBox(content, "进入课程", (go) =>
                {
                    UIManager.GetInstance().getId = courseId; //将ID传递过去
                    ClassRoomManager.GetInstance().CurrCourseId = courseId;

                    

                    // Finds the level currently flagged for display. Example: if level 2 is shown
                    // and the course is level 4, level 2 is switched off and level 4 is switched
                    // on.
                    var currKey = ConfigManager.GetInstance().LevelDisplayState.FirstOrDefault(x => x.Value == true).Key;

                    if (currKey != courseLevel)
                    {
                        ConfigManager.GetInstance().LevelDisplayState[currKey] = false;
                        ConfigManager.GetInstance().LevelDisplayState[courseLevel] = true;
                    }
                    

                    UIManager.GetInstance().CloseMessageBox(null);

                    //跳转到课程详情
                    ClassRoomManager.GetInstance().PreWindowID = WindowID.WindowID_UIGameMap;
                    UILoading load = (UILoading)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UILoading);
                    // When loading finishes, the main menu and the return window are hidden, so
                    // only the course detail remains.
                    load.ShowLoading(WindowID.WindowID_UIDetailedCourse, 0.5f,ScreenOrientation.LandscapeLeft, false, delegate (UIBaseWindow uiWin) { 
                        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu);
                        UIManager.GetInstance().HideWindow(returnWindow);
                    });

                }, true);
               
            }
        }
        else
        {
            UIManager.GetInstance().ShowMessageBox("课程二维码错误！");
        }
        // Clearing the flag after any reply, OK or not, allows another scan.
        isSend = false;

    }

    /// <summary>
    /// 设置关闭该界面显示哪个界面
    /// </summary>
    /// <param name="id"></param>
    /// <param name="isShowHomeMenu">true:显示首页菜单</param>
    public void SetReturnWindow(WindowID id,bool isShowHomeMenu = false)
    {
        returnWindow = id;
        isShowHomeMenuTab = isShowHomeMenu;
    }

     void OnSwipe( SwipeGesture gesture )
        {
                 
            Debug.Log( "SwipeGesture gesture detected at " + gesture.Position + ". It was sent by " + gesture.Recognizer.name );
            Vector2 move = gesture.Move;
            float velocity = gesture.Velocity;
            FingerGestures.SwipeDirection dir = gesture.Direction;
            
            
            
            Debug.Log("OnSwipe,move=" + move.ToString() + ",velocity=" + velocity + ",direction=" + dir.ToString());
            
            
        
            // A right swipe behaves like the back button.
            if (dir == FingerGestures.SwipeDirection.Right)
            {
                OnUIHide();
        
            }
        
        }





}
