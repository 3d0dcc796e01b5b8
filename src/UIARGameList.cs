/*
 * Shows a three-column grid of AR course tiles for the category picked in the AR menu. Awake reads
 * the static categoryLevel and CourseType at once, so the menu item must set them before this
 * window comes up. CourseType decides where the data comes from: ClassRoomManager loads by
 * category, and any other value fetches an HTTP course list. Both paths end in CreateItem, which
 * instantiates one item prefab per course. The back button and an upward swipe both return to the
 * AR menu and the main menu.
 */
using System.Collections.Generic;
using Assets.Scripts.UIModule;
using SimpleJSON;
using PureMVC.Patterns;
using System.Linq;
using PriveRia;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIARGameList : PriveRia.UIBaseWindow
{
    /// <summary>
    /// Static so the menu can set it before this window exists. Values 1 to 5 pick a numbered title
    /// in Start, and 6 also gets a taller grid.
    /// </summary>
    public static int categoryLevel;
    public Text navTitel;
    private GameObject arListGrid;
    private RectTransform arListGrid_Transform;
    public static int CourseType { get; set; }
    void Awake()
    {
        // Forces portrait as soon as the window wakes, matching the portrait orientation a tile
        // records when tapped.
        Screen.orientation = ScreenOrientation.Portrait;

        navTitel = GameUtility.FindDeepChild(gameObject, "UIARGameList_Text").gameObject.GetComponent<Text>();
        arListGrid = GameUtility.FindDeepChild(gameObject, "UIARGameList_Grid").gameObject;
        arListGrid_Transform = arListGrid.GetComponent<RectTransform>();

        // Only category 6 changes the grid height, to 1300, and it keeps its current width.
        if (categoryLevel == 6)
        {
            arListGrid_Transform.sizeDelta = new Vector2(arListGrid_Transform.sizeDelta.x, 1300f);
        }
        BtnOnClick("UIARGameList_BackBtn", OnClick);
        loadARList();
    }

    void loadARList()//加载数据
    {
        // Zero loads through ClassRoomManager by category; any other value requests the course
        // draw AR list for the current infant instead.
        if (CourseType == 0)
        {
            StartCoroutine(ClassRoomManager.GetInstance().LoadList(this, categoryLevel, 0, (dataCollection) =>
            {
                CreateItem(categoryLevel, dataCollection);
            }, true, "1.2"));
        }
        else
        {

            GetCourseDrawArList msg = new GetCourseDrawArList();
            msg.InfantId = ConfigManager.GetInstance().obj.InfantId;
            // On a good reply RectStoryListMsg builds the tiles; on a parse failure only a log
            // line is written and the grid stays empty.
            StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_GetCourseDrawArList, msg, RectStoryListMsg, false, string.Empty, (n) =>
             {
                 Debug.Log("Fail parser");
             }, API_VER.VER_11));
        }
    }

    /// <summary>
    /// Tiles are placed by hand: the column is i % 3 and the row is i / 3, each row one item height
    /// lower. With a 900-wide grid and 250-tall items, item 4 lands at x 300, y -250.
    /// </summary>
    public void CreateItem(int courseLevel, Dictionary<int, CourseInfo> courseDatas)
    {
        List<CourseInfo> datas = courseDatas.Values.ToList();
        // This is a third of the grid's width, read at call time, so the grid must already be laid
        // out.
        float width = arListGrid_Transform.rect.size.x / 3.0f;

        for (int i = 0; i < datas.Count; i++)
        {
            string path = UIResourceDefine.UIPrefabPath + "UIARGameList_Item";
            GameObject prefab = Resources.Load<GameObject>(path);
            GameObject obj = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            // SetParent keeps the world scale by default, so localScale is reset to one
            // afterwards.
            obj.transform.SetParent(arListGrid_Transform.transform);
            obj.transform.localScale = Vector3.one;
            UIARGameList_Item item = obj.GetComponent<UIARGameList_Item>();

            item.setCourseInfo(datas[i]);

            // The cover URL comes from the course id under the OSS base URL; for example, id 15
            // gives .../AppARlistCoverImg/15.png.
            item.setCourseImage(string.Format(HTTPClient.GetInstance().OssUrl + "CourseResourcesFile/Images/AppARlistCoverImg/{0}.png", datas[i].Id));
            item.setTitle(datas[i].Title);


            RectTransform itemRT = obj.GetComponent<RectTransform>();
            float h = -itemRT.rect.height;
            itemRT.anchoredPosition = new Vector3(((i % 3) * width), (i / 3) * h, 0);

        }
    }

    /// <summary>
    /// Only a Message of exactly "OK" counts as success. Each Data entry becomes a CourseInfo keyed
    /// by its array index, with CourseId stored as Id and CourseLevel as Levels.
    /// </summary>
    private void RectStoryListMsg(JSONNode N)
    {
        Dictionary<int, CourseInfo> courseDatas = new Dictionary<int, CourseInfo>();
        string msg = (string)N["Message"];
        if (msg == "OK")
        {
            for (int i = 0; i < N["Data"].AsArray.Count; i++)
            {
                CourseInfo courseInfo = new CourseInfo();
                courseInfo.Title = (string)N["Data"].AsArray[i]["Title"];
                courseInfo.Id = (string)N["Data"].AsArray[i]["CourseId"];
                courseInfo.Levels = N["Data"].AsArray[i]["CourseLevel"].AsInt;
                courseInfo.Thumb = (string)N["Data"].AsArray[i]["Thumb"];
                courseDatas.Add(i, courseInfo);
            }

            CreateItem(categoryLevel, courseDatas);
        }
        else
        {
            // Any other message shows the server's text as a 1.5 second toast, and no tiles are
            // created.
            Toast tos = Toast.GetInstance(msg);
            tos.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280f);
        }
    }

    // Use this for initialization
    void Start()
    {
      string title=  "";
        // Every value outside 1 to 5, including 0 and 6, falls back to the default title.
        switch (categoryLevel)
        {
            case 1:
                title = "创造力发展1级"; break;
            case 2:
                title = "创造力发展2级"; break;
            case 3:
                title = "创造力发展3级"; break;
            case 4:
                title = "创造力发展4级"; break;
            case 5:
                title = "创造力发展5级"; break;
            default:
                title = "神笔童画"; break;
        }
        navTitel.text = title;
    }

    // Update is called once per frame
    void Update()
    {

    }


    void OnClick(GameObject go)
    {
        if (go.name == "UIARGameList_BackBtn")
        {
            OnUIHide();
        }
    }

    /// <summary>
    /// Hides this list and brings back both windows that the menu item hid before opening it.
    /// </summary>
    void OnUIHide()
    {
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIARGameList);

        UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIARGameMenu);
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMainMenu);
    }

    void OnSwipe(SwipeGesture gesture)
    {
        Vector2 move = gesture.Move;
        float velocity = gesture.Velocity;
        FingerGestures.SwipeDirection direction = gesture.Direction;
        // A downward swipe is ignored; only an upward swipe leaves the list.
        if (direction == FingerGestures.SwipeDirection.Down)
        {

        }
        else if (direction == FingerGestures.SwipeDirection.Up)
        {
            OnUIHide();
        }
    }
}
