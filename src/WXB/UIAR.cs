/*
 * Builds the course card list for one level and routes its buttons to the scan, video, course and
 * lock windows. Start sets each level toggle from ConfigManager.LevelDisplayState, loads the first
 * displayed level, and only then attaches the toggle listeners. LoadCourseCard clears old cards
 * and starts ClassRoomManager.LoadList as a coroutine. Its callback runs CreateItem, which fills
 * AR_Grid and sets the top level-description bar, and then adjustScrollViewHeight, which sizes the
 * content from the card count. Swipes show or hide that top bar, or leave the window for the side
 * line.
 */
using PriveRia;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WXB
{

	public class UIAR : UIBaseWindow 
    {
        public GameObject ar_Back;
        [HideInInspector]
        public GlobalControl glb_Control;
        [HideInInspector]
		public bool init_Button = false;
		public Transform ar_Grid = null;
		
		public GameObject scrollbar;
        private GameObject scanBtn;
        private Image textImage;
        private Text scan_Text;

        private float arTextOldY;
        /// <summary>
        /// 识图按钮下拉动画
        /// </summary>
        private bool isShowText = true;
        private int itemIndex = 0;
        public GameObject content;
        public GameObject scrollView;
        public Vector2 contentSize;
        Scrollbar scrollViewScrollbarVertical;


        GameObject ScrollCategryPanel;
        GameObject UIAR_TopDesc;
        GameObject No_Message;

        private bool canRefresh = true;
        int CurrLevel;
        public UIAR(): base(WindowChangeAnimation.Show)
        {

        }
	    /// <summary>
	    /// 切换侧边栏toggle按钮绑定事件
	    /// </summary>
	    /// <param name="index">Index.</param>
	    /// <param name="IsChecked">If set to <c>true</c> is checked.</param>
	    private void bindToggleButton(int index,bool IsChecked){
		    // The toggle is found by a scene-wide name built from the level key, so key 2 looks up
		    // "Toggle_2".
		    Toggle btnToggle =GameObject.Find("Toggle_"+index).GetComponent<Toggle>();
		    btnToggle.isOn = IsChecked;
	    }
	    private void BindToggleComponent(){
		    // Maps each level number to whether that level's toggle is on.
		    System.Collections.Generic.Dictionary<int,bool> dic =ConfigManager.GetInstance().LevelDisplayState;
		    foreach(System.Collections.Generic.KeyValuePair<int,bool> kvp in dic){
			    bindToggleButton(kvp.Key,kvp.Value);
		    }
	    }
		void Awake()
		{
             // Needs a scene object named "UIManager" carrying GlobalControl. CreateItem reads its
             // isChuangKe flag.
             glb_Control = GameObject.Find("UIManager").GetComponent<GlobalControl>();
			
            scanBtn=BtnOnClick("UIAR_ScanBtn", OnClick);
            BtnOnClick("UIAr_BackBtn", OnClick);
            content = GameUtility.FindDeepChild(gameObject, "AR_Grid").gameObject;
            scrollView = GameUtility.FindDeepChild(gameObject, "UIAR_ScrollView").gameObject;
            textImage = GameUtility.FindDeepChild<Image>(gameObject,"UIAR_Image");
            scan_Text = GameUtility.FindDeepChild<Text>(gameObject, "UIAR_Text");
            arTextOldY = textImage.GetComponent<RectTransform>().localPosition.y;
            // The starting size is kept so adjustScrollViewHeight can reuse its width when it
            // changes the height.
            contentSize = content.GetComponent<RectTransform>().sizeDelta;
            ScrollCategryPanel = GameUtility.FindDeepChild(gameObject, "ScrollCategryPanel").gameObject;
            scrollViewScrollbarVertical = GameUtility.FindDeepChild<Scrollbar>(scrollView, "Scrollbar Vertical");
            UIAR_TopDesc = GameUtility.FindDeepChild(gameObject, "UIAR_TopDesc_").gameObject;
            No_Message = GameUtility.FindDeepChild(gameObject, "No_Message_Panel").gameObject;
		}

		void Update()
		{
        }

        void Start()
        {
			UIanimation=WindowChangeAnimation.Show;

            if (Application.platform == RuntimePlatform.Android)
            {
                textImage.gameObject.SetActive(false);
            }
            // Toggles are set before OnLevelClick adds listeners, so setting isOn here neither
            // saves the config nor loads cards.
            BindToggleComponent();
            // Level 0 tells LoadCourseCard to pick the first level whose display flag is true.
            LoadCourseCard(0);
            OnLevelClick();
		}

        void OnClick(GameObject go)
        {
            // One handler serves three buttons and picks its branch by the clicked object's name.
            if (go.name == "UIAR_ScanBtn")
            {
                GameUtility.OpenARCamera(true);
                UIManager.GetInstance().HideWindow(WindowID.WindowID_Home);
                UIManager.GetInstance().HideWindow(WindowID.WindowID_AR);
                UIManager.GetInstance().HideWindow(WindowID.WindowID_UISideLine);
                // The scan window gets WindowID_AR as its return window, so it can come back here.
                UIScan uis = (UIScan)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIScan);
                uis.SetReturnWindow(WindowID.WindowID_AR, false);
            }
            else if(go.name== "UIAr_BackBtn")
            {
                UIManager.GetInstance().HideWindow(WindowID.WindowID_AR);
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_UISideLine);
            }
            else if (go.name == "UIAR_ViewLevelDescBtn")
            {    
                UIManager.GetInstance().HideWindow(WindowID.WindowID_AR);
                UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu);
                UIVideoPlayPage veideoPlayPage = (UIVideoPlayPage)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIVideoPlayPage);
                veideoPlayPage.SetRetrunWindow(WindowID.WindowID_AR, true);
                // The current level goes in as text, so level 2 passes "2".
                veideoPlayPage.LoadVideo(0, CurrLevel+ "");
            }
        }

        void OnLevelClick()
        {
            List<Toggle> toggles = new List<Toggle>();
            GetComponentsInChildren<Toggle>(toggles);
            foreach (Toggle toggle in toggles)
            {
                toggle.onValueChanged.AddListener(delegate (bool isOn)
                {
                    // The level is the text after the first underscore, so "Toggle_3" gives 3. A
                    // name without a numeric second part makes int.Parse throw.
                    int level = int.Parse(toggle.name.Split('_')[1]);

                    // The state is saved whether the toggle is on or off. Only switching it on
                    // reloads the cards, so switching it off leaves the current list in place.
                    ConfigManager.GetInstance().LevelDisplayState[level] = isOn;
                    ConfigManager.GetInstance().Save();

                    if (isOn)
                    {
                        LoadCourseCard(level);
                    }
                });
            }
        }

        /// <summary>
        /// 返回主菜单
        /// </summary>
        /// <param name="button"></param>
        public void ARBack_Event(GameObject button)
        {
            GameUtility.OpenARCamera(false);
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Home);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu);
            AR_SONEVENT(true);
        }

        /// <summary>
        /// 隐藏显示子控件
        /// </summary>
        public void AR_SONEVENT(bool isok)
        {
			// The first two children swap visibility: true shows child 0 and hides child 1.
			this.transform.GetChild (0).gameObject.SetActive(isok);
			this.transform.GetChild (1).gameObject.SetActive(!isok);
        }

		//初始化Ar返回
		public void InitBack_Listener()
		{
			ar_Back = GameObject.Find("UIARBack_btn");
		}

		/// <summary>
		/// AR滚轴事件
		/// </summary>
		public void ScorllBarEvent()
		{
			// Vertical scrolling is enabled only when ar_Grid holds more than one child.
			if (this.ar_Grid.childCount > 1) {
				this.scrollbar.GetComponent<ScrollRect> ().vertical = true;
			} else {
				this.scrollbar.GetComponent<ScrollRect> ().vertical = false;
			}

		}

	    /// <summary>
		/// 清理作业卡片
		/// </summary>
		public void ClearAllItem()
        {
			Transform ar_Grid = GameUtility.FindDeepChild (gameObject, "AR_Grid");
            // Passing true also collects inactive cards, so hidden cards are destroyed too.
            Homework[] homeworks = ar_Grid.GetComponentsInChildren<Homework>(true);
            print(DateTime.Now+" 。。。。。。|||||。。。。"+homeworks.Length);
            for (int i = 0, max = homeworks.Length; i < max; i++) {
				GameObject go = homeworks [i].gameObject;
				if (go != null) {
					GameObject.Destroy (go);
				}
			}
            //清理错位的
            GameObject[] gos = GameObject.FindGameObjectsWithTag("homeworkPrefab");
            print(DateTime.Now + " 。。。。。。|||||。。。。" + gos.Length);
            for (int i = 0, max = gos.Length; i < max; i++)
            {
                GameObject go = gos[i];
              GameObject.Destroy(go);
            }

		}
        int VisableHomeworkCount;
        /// <summary>
        /// 显示作业卡片
        /// </summary>
        public void LoadCourseCard(int level)
        {
            // The counter is reset here, incremented once per card in CreateItem, and read by
            // adjustScrollViewHeight.
            VisableHomeworkCount = 0;
            ClearAllItem();

            if(level<=0)
                level = ConfigManager.GetInstance().LevelDisplayState.FirstOrDefault(x => x.Value == true).Key;
            CurrLevel = level;
            // The list arrives asynchronously. Building the cards before resizing means the height
            // uses the count of cards just created.
            StartCoroutine(ClassRoomManager.GetInstance().LoadList(this, level, 0, (Dictionary<int, CourseInfo> data) => {
                CreateItem(data, level);
				adjustScrollViewHeight();
			},false, API_VER.VER_11));
        }


        /// <summary>
        /// 创建卡片
        /// </summary>
        /// <param name="all"></param>
        public void CreateItem(Dictionary<int, CourseInfo> all,int level)
        {
            // An empty result hides the description bar, shows No_Message and creates no cards.
            // Otherwise No_Message is hidden before the cards are built.
            bool noData = all.Count == 0;

            SetCourseLevelDesc(level, !noData);

            if (noData)
            {
                if (!No_Message.activeSelf)
                {
                    No_Message.SetActive(true);
                }
                return;
            }
            else
            {
                if (No_Message.activeSelf)
                {
                    No_Message.SetActive(false);
                }
            }

            foreach (KeyValuePair<int,CourseInfo> course in all) {
                VisableHomeworkCount++;

                CourseInfo homework=course.Value;

                string path = UIResourceDefine.UIPrefabPath + "UIAR_Item";
                GameObject go = Resources.Load<GameObject>(path);
                // Each course instantiates the UIAR_Item prefab loaded from Resources.
                GameObject goBtn = GameObject.Instantiate<GameObject>(go, Vector3.zero, Quaternion.identity);

                Homework item = goBtn.GetComponent<Homework>();
                // The course Id arrives as text and must be numeric, or int.Parse throws.
                item.SetID(int.Parse(homework.Id));
                item.SetImg(homework.Thumb, forceRefresh);
                item.SetHomeWork(homework.Title, homework.Introduce);
                if (homework.IsLib == 1)
                {
                    item.SetLib(true);
                }
                else
                {
                    item.SetLib(false);
                }
                // IsSaveH5Work equal to -1 locks the card. Any other value unlocks it.
                if (homework.IsSaveH5Work == -1)
                {
                    item.SetLockState(true);
                }
                else
                {
                    item.SetLockState(false);
                }
                //是否创课状态中的课程
                if (glb_Control.isChuangKe)
                {
                    //已发布的或者非创客课程不显示更新
                    if (homework.IsSaveH5Work == 1 || homework.IsSaveH5Work == -1)
                    {
                        item.ShowUpImg(false);
                    }
                    else if (homework.IsSaveH5Work == 0)
                    {
                        item.ShowUpImg(true);
                        item.SetUpText(homework.Title);
                    }
                }

				Transform parent=GameUtility.FindDeepChild (gameObject, "AR_Grid");

				goBtn.transform.SetParent(parent);
				// Scale is reset after parenting because SetParent keeps the world transform,
				// which can change the local scale.
				goBtn.transform.localScale = Vector3.one;
				// The click handler is attached only when the card has none yet.
				if (UIEventListener.Get(goBtn).onClick == null)
				{
					UIEventListener.Get(goBtn).onClick = GridChildEvent;
				}

                 print(DateTime.Now + "@@@@@@.。。。。。。。。。。。...。。。。。。。。。。............" + homework.ARName + " " + homework.Levels
                        + "   " + ConfigManager.GetInstance().LevelDisplayState[homework.Levels]
                            );

                homework = null;
                item = null;
                goBtn = null;
            }
        }

		/// <summary>
		/// 作业卡片点击事件
		/// </summary>
		/// <param name="button">Button.</param>
		public void GridChildEvent(GameObject button){
			Homework hom = button.GetComponent<Homework>();
			if(hom){
				int ID = hom.GetID();
                print("HomeWorkId：" + ID);
                // The card id is stored in both UIManager.getId and ClassRoomManager.CurrCourseId
                // before the next window opens.
                PriveRia.UIManager.GetInstance().getId = ID;
                ClassRoomManager.GetInstance().CurrCourseId = ID;
            }
            
            // A locked card opens the lock window. Otherwise the AR create window opens and the
            // main menu is hidden.
            if (hom.Islock)
            {
                PriveRia.UIManager.GetInstance().ShowWindow(PriveRia.WindowID.WindowID_UICourseLock);
            }
            else {
                PriveRia.UIManager.GetInstance().ShowWindow(PriveRia.WindowID.WindowID_ARCreat);
                PriveRia.UIManager.GetInstance().HideWindow(PriveRia.WindowID.WindowID_UIMainMenu);
            }
        }

        public override void OnUIHide()
        {
            //如果有提示框需要关闭
            if (GameObject.Find("UIMessageBox(Clone)"))
            {
                PriveRia.UIManager.GetInstance().HideWindow(PriveRia.WindowID.WindowID_MessageBox);
            }
        }

        void HideText()
        {
            isShowText = false;
        }

        private void SetCourseLevelDesc(int level, bool hasCourse)
        {
            // With courses, the top bar is shown and the scroll view sits at y 80. Without
            // courses, the bar is hidden and the view moves to y 590, the same positions
            // showHideTopDesc uses.
            if (hasCourse)
            {
                UIAR_TopDesc.SetActive(true);
                scrollView.transform.localPosition = new Vector3(0, 80);
                GameObject go = BtnOnClick("UIAR_ViewLevelDescBtn", OnClick);

                Image arLeveDescBtnImage = go.GetComponent<Image>();
                // The button sprite is loaded by level, so level 2 loads
                // "courselist_leveldesc_btn2". The label is the level written as a Chinese numeral
                // plus a fixed suffix.
                Sprite sp= (Sprite)Resources.Load(string.Format("courselist_leveldesc_btn{0}",level), typeof(Sprite));
                arLeveDescBtnImage.sprite = sp;

                Text arLevelDescBtnText = GameUtility.FindDeepChild<Text>(go, "Text");
                arLevelDescBtnText.text = GameUtility.NumberToChinese(level.ToString()) + "级课程简介";
            }
            else
            {
                UIAR_TopDesc.SetActive(false);
                scrollView.transform.localPosition = new Vector3(0, 590);
            }
        }
        void adjustScrollViewHeight()
        {
			float screenRatio = (float)Screen.height / (float)Screen.width;
			float desginRatio = GameUtility.LogicHeight / GameUtility.LogicWidth;
			int navBarHeight = Screen.height - GameUtility.GetAndroidHeight();
			float newY  = GameUtility.LogicHeight;
			newY = GameUtility.LogicHeight * (screenRatio / desginRatio) + navBarHeight;
			
			// Content height is 200 per card plus GetOffsetHeight plus 10, and the width stays the
			// same. For example, 5 cards with an offset of 100 give 1110.
			content.GetComponent<RectTransform> ().sizeDelta = new Vector2 (contentSize.x, VisableHomeworkCount*200 + GameUtility.GetOffsetHeight() + 10);
            contentSize = content.GetComponent<RectTransform>().sizeDelta;

            Debug.LogWarning(DateTime.Now + string.Format("***************************adjustScrollViewHeight:{0} newY:{1}***************************", VisableHomeworkCount, GlbUIControl.VirtualButtonHeight));

            ScrollRect scrollbarRect = scrollbar.GetComponent<ScrollRect>();
            // Sets the scrollbar value back to 1 after each rebuild, which is the top of a default
            // vertical ScrollRect.
            if (scrollbarRect.verticalScrollbar.value < 1)
            {
                scrollbarRect.verticalScrollbar.value = 1;
            }
        }

        bool showHideTopDescIng = false;
        /// <summary>
        /// Waits one frame before switching the bar. showHideTopDescIng stays true for that frame,
        /// so OnSwipe ignores new swipes until the switch is done.
        /// </summary>
        IEnumerator showHideTopDesc(bool isShow)
        {
            showHideTopDescIng = true;

            yield return null;
            if (!isShow)
            {
                UIAR_TopDesc.SetActive(false);
                scrollView.transform.localPosition = new Vector3(0, 590);
            }
            else
            {
                UIAR_TopDesc.SetActive(true);
                scrollView.transform.localPosition = new Vector3(0, 80);

            }

            showHideTopDescIng = false;
        }
        bool forceRefresh;
        public override void OnUIShow()
        {
            float screenRatio = (float)Screen.height / (float)Screen.width;
            float desginRatio = GameUtility.LogicHeight / GameUtility.LogicWidth;
            int navBarHeight = Screen.height - GameUtility.GetAndroidHeight();
            float newY = GameUtility.LogicHeight;
            newY = GameUtility.LogicHeight * (screenRatio / desginRatio) + navBarHeight;

        }
        private void OnSwipe(SwipeGesture gesture)
        {
            // GlobalControl is looked up fresh on each swipe, and swipes are ignored while its
            // SideBarEnabled flag is false.
            GlobalControl glb_Control = GameObject.Find("UIManager").GetComponent<GlobalControl>();

            if (!glb_Control.SideBarEnabled)
                return;

            Debug.Log("SwipeGesture gesture detected at " + gesture.Position + ". It was sent by " + gesture.Recognizer.name);
            // 移动的距离
            Vector2 move = gesture.Move;
            // 移动的速度       
            float v = gesture.Velocity;
            // 启动方向
            FingerGestures.SwipeDirection di = gesture.Direction;
            Debug.Log(DateTime.Now+ "OnSwipe,move=" + move.ToString() + ",velocity=" + v + ",direction=" + di.ToString());
            // Swipes are also ignored while the no-course panel is showing or a bar switch is
            // pending.
            if (No_Message.activeSelf|| showHideTopDescIng) //暂时为上拉下拉
            {
                return;
            }
            // Upward swipes hide the bar and downward swipes show it, each only when the bar is
            // not already in that state. A right swipe closes this window and shows the side line,
            // and any other direction does nothing.
            if (di == FingerGestures.SwipeDirection.Up || di == FingerGestures.SwipeDirection.UpperRightDiagonal || di == FingerGestures.SwipeDirection.UpperLeftDiagonal)
            {
                if (UIAR_TopDesc.activeSelf)
                    StartCoroutine(showHideTopDesc(false));
            }
            else if (di == FingerGestures.SwipeDirection.Down || di == FingerGestures.SwipeDirection.LowerLeftDiagonal || di == FingerGestures.SwipeDirection.LowerRightDiagonal)
            {
                if (!UIAR_TopDesc.activeSelf)
                    StartCoroutine(showHideTopDesc(true));

            }
            else if(di== FingerGestures.SwipeDirection.Right) //新增右滑回首页
            {
                UIManager.GetInstance().HideWindow(WindowID.WindowID_AR);
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_UISideLine);
            }
        }

    }
}
