/*
 * Drives the portrait home window: it registers its buttons, fills a carousel grid and a news list
 * from entries held in CourseManager and NewManager, and opens the UINews window when an item is
 * tapped. A refresh, from the button or a downward swipe, pauses the carousel auto-scroll,
 * destroys the children of the UIHome_Point, MainGird and MainNews containers and calls LoadList
 * again. canRefresh blocks a second refresh until RectNewsListMsg has run. RectNewsListMsg stores
 * a list response in the two managers, then CreateItem and CreateNewsItem instantiate one prefab
 * per stored entry and size the scroll contents to match.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using PriveRia;

public class UIHome : UIBaseWindow
{
    [HideInInspector]
    public GlbUIControl glbui_Control;

    public UIHome()
        : base(WindowChangeAnimation.Show)
    {

    }

    public RectTransform mainContent;
    public GameObject scrollView;
    public GameObject scrollView2;
    public GameObject point;

    void Awake()
    {
        // Set in Awake, which runs before Start, so the orientation is already portrait when the
        // lists are built.
        Screen.orientation = ScreenOrientation.Portrait;
    }

    void Start()
    {
        // An active object named UIManager carrying GlbUIControl must exist when Start runs.
        glbui_Control = GameObject.Find("UIManager").GetComponent<GlbUIControl>();
        GlbUIControl.CurrentMenuIndex = 0; //当前窗口

        Debug.Log("-------------------------UIHome Start---------------------");
        // All four buttons share OnClick, which dispatches on the clicked object's name, so these
        // strings must match the switch cases.
        BtnOnClick("UIHome_MsgBtn", new BtnHandler(OnClick));
        BtnOnClick("LastEnter2_Btn", new BtnHandler(OnClick));
        BtnOnClick("LastEnter1_Btn", new BtnHandler(OnClick));
        BtnOnClick("UIHome_Refresh", new BtnHandler(OnClick));

        // Cached so RectNewsListMsg and CreateNewsItem can resize these RectTransforms later.
        scrollView = GameUtility.FindDeepChild(gameObject, "MainGird").gameObject;
        scrollView2 = GameUtility.FindDeepChild(gameObject, "MainContent").gameObject;
        point = GameUtility.FindDeepChild(gameObject, "UIHome_Point").gameObject;
		// Runs after the references above are set, because the list handlers resize scrollView and
		// scrollView2.
		LoadList();
    }

    private void OnClick(GameObject go)
    {
        switch (go.name)
        {
            // Shows the side line and main menu windows without hiding home.
            case "UIHome_MsgBtn":
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_UISideLine);
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMainMenu);
                break;
            // Both entry buttons do the same thing: open UINews and hide the home and main menu
            // windows.
            case "LastEnter2_Btn":
                {
					UIManager.GetInstance().ShowWindow(WindowID.WindowID_UINews);
                    UIManager.GetInstance().HideWindow(WindowID.WindowID_Home);
                    UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu);
                }
                break;
            case "LastEnter1_Btn":
                {
					UIManager.GetInstance().ShowWindow(WindowID.WindowID_UINews);
                    UIManager.GetInstance().HideWindow(WindowID.WindowID_Home);
                    UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu);
                }
                break;
            case "UIHome_Refresh":
                // canRefresh is cleared here and set again only at the end of RectNewsListMsg, so
                // taps while a load is pending are ignored.
                if (canRefresh)
                {
                    // Auto-scroll stops before the carousel children are destroyed;
                    // RectNewsListMsg turns it back on after the rebuild.
                    ScrollPage2.isStopAudo = true;
                    ClearAllItem("UIHome_Point");
                    ClearAllItem("MainGird");
                    ClearAllItem("MainNews");
                    LoadList();
                    canRefresh = false;
                }
                break;
            default:
                break;
        }
    }

    public override void OnUIHide()
    {
        // Instantiated prefabs get the (Clone) suffix, so this finds an open message box and hides
        // it along with home.
        GameObject msgBox = GameObject.Find("UIMessageBox(Clone)");
        if (msgBox)
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_MessageBox, null);
        }
    }

    //外部示图调用
    public void LoadList()
    {
        // Called from Start and from both refresh paths; the only work here is constructing a
        // BannerNews.
        BannerNews loadItem = new BannerNews();
    }

    private void RectNewsListMsg(JSONNode N)
    {
        // Entries are read only when Message is exactly OK; on any other message the views are
        // still rebuilt from what the managers already hold and refresh is re-enabled.
        string msg = (string)N["Message"];
        if (msg == "OK")
        {
            int count = N["Data"]["News"].Count;
            int configCount = N["Data"]["Configs"].Count;
            int carouselCount = N["Data"]["Carousels"].Count;
            for (int i = 0; i < count; i++)
            {
                int id = N["Data"]["News"][i]["Id"].AsInt;
                string title = (string)N["Data"]["News"][i]["Title"];
                string contents = (string)N["Data"]["News"][i]["Contents"];
                string thunb = (string)N["Data"]["News"][i]["Thunb"];
                string editDate = (string)N["Data"]["News"][i]["EditDate"];
                string intro = (string)N["Data"]["News"][i]["Intro"];

                // Stored by id; an id already present keeps its first image and only gets a new
                // name and date.
                AddNewsItem(id, title, thunb, editDate);
            }
            for (int i = 0; i < carouselCount; i++)
            {
                int id = N["Data"]["Carousels"][i]["Id"].AsInt;
                string image = (string)N["Data"]["Carousels"][i]["ImageUrl"];
                string url = (string)N["Data"]["Carousels"][i]["Url"];
                // Carousel slides reuse Course: the image URL goes in as the thumbnail and the
                // link URL as intro, which OnNews later opens.
                AddCourseItem(id, string.Empty, string.Empty, image, string.Empty, url);
            }

            // One LogicWidth per slide and 720 tall; for example, 3 carousels give a width of 3 ×
            // LogicWidth.
            scrollView.GetComponent<RectTransform>().sizeDelta = new Vector2(GameUtility.LogicWidth * carouselCount, 720);
        }
        // Views are built from every entry in both managers, not just this response, so entries
        // from earlier loads appear too.
        CreateItem();
        CreateNewsItem();
        // Scrolling restarts and the refresh gate reopens only after both grids exist.
        ScrollPage2.StartScroll_Init = true;
        ScrollPage2.isStopAudo = false;
        canRefresh = true;
    }

    public void AddCourseItem(int id, string title, string contents, string thunb, string doc_Time, string intro)
    {
        // A known id is updated in place: only title and intro change, while thumbnail, contents
        // and date keep their first values.
        Course item = CourseManager.GetInstance().GetItem(id);
        if (item == null)
        {
            item = new Course();

            item.id = id;
            item.title_Info = title;
            item.contents_Info = contents;
            item.thunb_Info = thunb;
            item.doc_TimeInfo = doc_Time;
            item.intro_Info = intro;

            CourseManager.GetInstance().Additem(id, item);
        }
        else
        {
            item.intro_Info = intro;
            item.title_Info = title;
        }
    }

    public void CreateItem()
    {
        Dictionary<int, Course> courses = CourseManager.GetInstance().GetAll();
        foreach (var item in courses)
        {
            Course course = item.Value;
            // One CourseDes_Btn prefab is loaded from Resources and instantiated per stored
            // course.
            string str_path = UIResourceDefine.UIPrefabPath + "CourseDes_Btn";

            GameObject goItem = Resources.Load<GameObject>(str_path);
            GameObject go = GameObject.Instantiate(goItem, Vector3.zero, Quaternion.identity);
            CourseWork work = go.GetComponent<CourseWork>();
            work.SetID(course.id);
            work.SetImg(course.thunb_Info);
            work.SetText(course.title_Info, course.contents_Info, course.doc_TimeInfo, 0, course.intro_Info);


            // The parent is found by name each time; SetParent keeps the world transform by
            // default, so the scale is reset to one afterwards.
            GameObject goParent = GameObject.Find("MainGird");
            go.transform.SetParent(goParent.transform);
            go.transform.localScale = Vector3.one;

            // Carousel and news items both send clicks to OnNews, which tells them apart by
            // component.
            UIEventListener.Get(go).onClick = OnNews;
        }
    }


    //创客新闻模块加载
    public void AddNewsItem(int id, string name, string image, string date)
    {
        // Same rule as AddCourseItem: a known id keeps its image and only gets a new name and
        // date.
        NewTitle item = NewManager.GetInstance().GetItem(id);
        if (item == null)
        {
            item = new NewTitle();

            item.id = id;
            item.name = name;
            item.image = image;
            item.updateDate = date;
            
            NewManager.GetInstance().Additem(id, item);
        }
        else
        {
            item.name = name;
            item.updateDate = date;
        }
    }

    public void CreateNewsItem()
    {
       
        Dictionary<int, NewTitle> items = NewManager.GetInstance().GetAll();
        foreach (var item in items)
        {
            NewTitle newitem = item.Value;
            string str_path = UIResourceDefine.UIPrefabPath + "AboutNews3_Btn";

            GameObject goItem = Resources.Load<GameObject>(str_path);
            GameObject go = GameObject.Instantiate(goItem, Vector3.zero, Quaternion.identity);

            NewsWork work = go.GetComponent<NewsWork>();
            work.SetID(newitem.id);
            work.SetImg(newitem.image);
            work.SetText(newitem.name);

            GameObject goParent = GameObject.Find("MainNews");
            go.transform.SetParent(goParent.transform);
            go.transform.localScale = Vector3.one;

            UIEventListener.Get(go).onClick = OnNews;
        }

        // Height grows by 180 per item beyond four, plus an offset; 6 items give base + 360 +
        // GetOffsetHeight(), exactly 4 gives base + offset, and 3 or fewer keep the base height.
        if (items.Count >= 4)
        {
            scrollView2.GetComponent<RectTransform>().sizeDelta = new Vector2(mainContent.sizeDelta.x, mainContent.sizeDelta.y + (items.Count - 4) * 180 + GameUtility.GetOffsetHeight());
        }
        else
        {
            scrollView2.GetComponent<RectTransform>().sizeDelta = new Vector2(mainContent.sizeDelta.x, mainContent.sizeDelta.y);
        }
    }

    //HTTP通道获取新闻
    public void GetNews(int id=0)
    {
        // The id is sent as a string, and RectNewsMsg handles the reply.
        GetNews item = new GetNews();
        item.Id = id.ToString();
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_GetNews, item, RectNewsMsg, false));
    }

    private void RectNewsMsg(JSONNode N)
    {
        string msg = (string)N["Message"];
        // Needs Message OK and more than one child under Data; any other reply opens no window.
        if (msg == "OK" && N["Data"].Count > 1)
        {
            int newID = N["Data"]["Id"].AsInt;
            string title = (string)N["Data"]["Title"];
            string contents = (string)N["Data"]["Contents"];
            string thunb = (string)N["Data"]["Thunb"];
            string editDate = (string)N["Data"]["EditDate"];
            string intro = (string)N["Data"]["Intro"];


            AddNewsInfoItem(newID, title, contents, thunb, editDate, intro);
        }
    }

    public void AddNewsInfoItem(int id, string title, string contents, string thunb, string editDate, string intro)
    {
        // Home is hidden before UINews is shown; the cast expects ShowWindow to return a UINews
        // for this id.
        UIManager.GetInstance().HideWindow(WindowID.WindowID_Home);
		UINews news = (UINews)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UINews);
        if (news)
        {
            news.SetInfo(thunb, title, intro, contents);
        }
    }

    public override void OnUIShow()
    {
        GlbUIControl.CurrentMenuIndex = 0;//当前窗口
        RefreshItem();
    }

    private void RefreshItem()
    {
        // Calls SetImg with an empty string on each CourseWork child of MainGird and each NewsWork
        // child of MainNews; children without these components are skipped.
        GameObject go = GameObject.Find("MainGird");
        for (int i = 0; i < go.transform.childCount; i++)
        {
            CourseWork courseWork = go.transform.GetChild(i).gameObject.GetComponent<CourseWork>();
            if (courseWork)
            {
                courseWork.SetImg(String.Empty);
            }
        }

        GameObject newsGrid = GameObject.Find("MainNews");
        for (int i = 0; i < newsGrid.transform.childCount; i++)
        {
            NewsWork newsWork = newsGrid.transform.GetChild(i).gameObject.GetComponent<NewsWork>();
            if (newsWork)
            {
                newsWork.SetImg(String.Empty);
            }
        }
    }

    public void OnNews(GameObject button)
    {
        // Carousel items carry CourseWork and open the link stored as intro_Info; other buttons
        // are handled as news items if they have NewsWork.
        CourseWork courseWork = button.GetComponent<CourseWork>();
        if (courseWork != null)
        {
            UINews news = (UINews)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UINews);
            if (news)
            {
                // If the id is no longer in CourseManager, UINews is still shown but nothing is
                // loaded into it.
                Course item = CourseManager.GetInstance().GetItem(courseWork.GetID());
                if (item != null)
                {
                    news.DoView(item.intro_Info, "创客新闻", true);
                }
            }
        }
        else
        {
            NewsWork newsWork = button.GetComponent<NewsWork>();
            if (newsWork != null)
            {
                ShowUrl(newsWork.GetID());
            }
        }
    }

    private void ShowUrl(int id)
    {
        UINews news = (UINews)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UINews);
        if (news)
        {
           string InfantId = ConfigManager.GetInstance().obj.InfantId;
           // The kid name is URL-escaped before it goes into the link; InfantId is inserted
           // unchanged.
           string kidName = WWW.EscapeURL(ConfigManager.GetInstance().obj.KidName);
            // NewUrl's placeholders {0}, {1} and {2} receive the news id, InfantId and the escaped
            // name, in that order.
            string url = string.Format(HTTPClient.GetInstance().NewUrl, id, InfantId, kidName);
            news.DoView(url, "创客新闻", true);//普通网页
        }
    }

    public void ClearAllItem(string grid)
    {
        GameObject goParent = GameObject.Find(grid);
        // Destroy is deferred to the end of the frame, so childCount stays fixed and the forward
        // loop visits every child.
        for (int i = 0; i < goParent.transform.childCount; i++)
        {
            GameObject item = goParent.transform.GetChild(i).gameObject;
            if (item)
            {
                Destroy(item);
            }
        }
    }

    /// <summary>
    /// Refresh gate shared by the refresh button and the downward swipe.
    /// </summary>
    private bool canRefresh = true;

    private void OnSwipe(SwipeGesture gesture)
    {
        Debug.Log("SwipeGesture gesture detected at " + gesture.Position + ". It was sent by " + gesture.Recognizer.name);
        // Swipe information
        Vector2 move = gesture.Move;
        float velocity = gesture.Velocity;
        FingerGestures.SwipeDirection direction = gesture.Direction;
        Debug.Log("OnSwipe,move=" + move.ToString() + ",velocity=" + velocity + ",direction=" + direction.ToString());

        // A downward swipe repeats the refresh button's steps under the same gate.
        if (direction == FingerGestures.SwipeDirection.Down)
        {
            if (canRefresh)
            {
                ScrollPage2.isStopAudo = true;
                ClearAllItem("UIHome_Point");
                ClearAllItem("MainGird");
                ClearAllItem("MainNews");
                LoadList();
                canRefresh = false;
            }
        }
        else if(direction == FingerGestures.SwipeDirection.Right)
        {
            // Right swipes count only when they start within 50 pixels of the left screen edge.
            if (gesture.StartPosition.x <= 50)
            {
                GlobalControl globe = GameObject.Find("UIManager").GetComponent<GlobalControl>();
                if (globe.SideBarEnabled)
                {

                }
            }
        }
    }

    private Vector3 GetWorldPos(Vector2 screenPos)
    {
        Camera cam = Camera.main;
        // Maps a screen point onto this object's depth, using the camera-to-object z gap as the
        // distance.
        return cam.ScreenToWorldPoint(
         new Vector3(
          screenPos.x,
          screenPos.y,
            // distance from camera to the object of interest
          Mathf.Abs(transform.position.z - cam.transform.position.z)
         )
        );
    }
}
