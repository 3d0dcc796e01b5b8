/*
 * Shows a grid of creative works fetched for the configured organ, and opens a preview for a
 * tapped work. Start clears the grid and calls LoadList, which posts a CreativeWork request.
 * RectPostMsg then stores each work's fields in tab under its Id, adds one LibItem per work and
 * resizes the grid. canRefresh is cleared when a refresh begins and set again on every reply,
 * failure or skipped request, so further refreshes are ignored until the current one ends.
 * RectH5Msg writes under nowId, which a grid tap sets, so that tap has to come before its reply is
 * handled.
 */
using System;
using Base;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using PriveRia;

public class UIIdeaLibrary : UIBaseWindow
{
    /// <summary>
    /// Per-work string table: the row key is the work Id as text, with columns such as Title,
    /// KidName, CourseId and the H5 fields; the URL builders read back from it.
    /// </summary>
    private TabFile tab = new TabFile();

    [HideInInspector] public GlobalControl glb_Control;

    public UIIdeaLibrary() : base(WindowChangeAnimation.Show)
    {
    }
    private void Awake()
    {
        BtnOnClick("UIIdeaLibrary_MsgBtn", OnClick);
        BtnOnClick("UIIdeaLibrary_Refresh", OnClick);

        glb_Control =
            GameObject.Find("UIManager").GetComponent<GlobalControl>();
        content = GameUtility.FindDeepChild(gameObject, "Idea_Grid").gameObject;
        // The starting size is kept so that RectPostMsg can reuse this width and change only the
        // height.
        contentSize = content.GetComponent<RectTransform>().sizeDelta;
        canRefresh = true;
    }

    public GameObject content;

    public Vector2 contentSize;
    /// <summary>
    /// Id of the last tapped grid item; RectH5Msg stores its reply under this key.
    /// </summary>
    int nowId = 0;
    /// <summary>
    /// Refresh gate, false while a list request is in flight.
    /// </summary>
    bool canRefresh;

    public void Start()
    {
        ClearAllItem();
        LoadList();
    }

    private void OnClick(GameObject go)
    {
        if (go.name == "UIIdeaLibrary_MsgBtn")
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UISideLine);
        }

        // A refresh is ignored while canRefresh is false; Start clears the grid and reloads it.
        if (go.name == "UIIdeaLibrary_Refresh" && canRefresh)
        {
            canRefresh = false;
            Start();
        }
    }

    public void GetWork(string id, string InfantId)
    {
        // id is sent as CourseId; the reply goes to RectH5Msg, and no failure callback is given.
        GetH5WorkInfo req = new GetH5WorkInfo();
        req.CourseId = id;
        req.InfantId = InfantId;
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_GetH5WorkInfo, req, RectH5Msg, true,
            String.Empty, null, API_VER.VER_11));
    }

    public void LoadList()
    {
        string organ = ConfigManager.GetInstance().obj.OrganId;
        // With no organ no request is sent, so the gate has to be reopened here or refresh would
        // stay locked.
        if (organ == String.Empty)
        {
            canRefresh = true;
            return;
        }

        CreativeWork req = new CreativeWork();
        req.OrganId = organ;
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_CreativeWork, req, RectPostMsg, true,
            String.Empty, n =>
            {
                // A failed request also reopens the gate.
                Debug.Log("Fail parser");
                canRefresh = true;
            }, API_VER.VER_11));
    }

    private void RectPostMsg(JSONNode N)
    {
        String code = N["Message"];
        if (code == "OK")
        {
            int size = N["Data"].Count;
            Debug.Log("RectPostMsgOK Count:" + size);
            for (int t = 0; t < size; t++)
            {
                int id = N["Data"][t]["Id"].AsInt;
                String img = N["Data"][t]["ImgURL"];
                String title = N["Data"][t]["CourseTitle"];
                String name = N["Data"][t]["InfantName"];
                String organ = N["Data"][t]["OrganName"];
                // id + String.Empty turns the int Id into the row key, so 42 becomes "42".
                tab.SetString(id + String.Empty, "Title", title);
                tab.SetString(id + String.Empty, "KidName", name);
                tab.SetString(id + String.Empty, "OrganName", organ);
                tab.SetString(id + String.Empty, "InfantId", N["Data"][t]["InfantId"]);
                tab.SetString(id + String.Empty, "CourseId", N["Data"][t]["CourseId"]);
                tab.SetString(id + String.Empty, "ImgURL", img);
                AddClassItem(id, title, name, organ, img);
            }

            // Height grows by 620 for each two items, using integer division: 5 items give
            // (2+1)*620 = 1860, 4 items also give 1860, and 0 items give 620.
            content.GetComponent<RectTransform>().sizeDelta = new Vector2(contentSize.x, (size / 2 + 1) * 620);
        }

        // Reopened even when Message is not OK, so a failed load does not block later refreshes.
        canRefresh = true;
    }

    private void RectH5Msg(JSONNode N)
    {
        String code = N["Message"];
        if (code == "OK")
        {
            int id = nowId;
            String audioUrl = (String) N["Data"]["AudioURL"];
            // A JSON null read as a string gives "null", which is stored as empty instead.
            if (audioUrl == "null") audioUrl = String.Empty;
            tab.SetString(id + String.Empty, "Title", N["Data"]["Name"]);
            tab.SetString(id + String.Empty, "VideoURL", N["Data"]["VideoURL"]);
            tab.SetString(id + String.Empty, "AudioURL", audioUrl);
            tab.SetString(id + String.Empty, "MusicId", N["Data"]["MusicId"]);
            tab.SetString(id + String.Empty, "TemplateId", N["Data"]["TemplateId"]);
            tab.SetString(id + String.Empty, "Describ", N["Data"]["Describ"]);
            tab.SetString(id + String.Empty, "TvThumb", N["Data"]["Thumb"]);

            UIPreView v =
                (UIPreView) UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIPreView);
            v.DoView(id, WindowID.WindowID_UIIdeaLibrary, true);
        }
    }

    public void TestUrl()
    {
        InputField input =
            GameUtility.FindDeepChild(gameObject, "InputField").GetComponent<InputField>();
        String url = input.text;

        // Android only: calls StartWebView on the current Unity activity through JNI, passing the
        // text typed into InputField.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

        jo.Call("StartWebView", url); //调用Android方法       
    }

    private void AddClassItem(int Id, String Title, String kidName, String OrganName, String img)
    {
        String path = UIResourceDefine.UIPrefabPath +
                      "LibItem"; //预设路径，在Resources目录下的  
        // The prefab is loaded from Resources again for every item added.
        GameObject objPrefab = Resources.Load<GameObject>(path); //加载预设物体  
        //实例化预设物体，生成预设遗产实体  
        GameObject gameObj = Instantiate(objPrefab, Vector3.zero, Quaternion.identity);


        LibraryHomeWork comp = gameObj.GetComponent<LibraryHomeWork>();
        comp.SetContent(Title);
        comp.SetMsg(OrganName + "  " + kidName);
        comp.SetID(Id);
        comp.LoadThumb(img);
        GameObject grid = GameObject.Find("Idea_Grid");
        // The grid is found by name here rather than through the cached content field.
        gameObj.transform.SetParent(grid.transform);
        // SetParent keeps world scale by default, so local scale is reset to one to match the
        // grid.
        gameObj.transform.localScale = Vector3.one;
        // A tap on the item goes to LibraryGridChildEvent.
        UIEventListener.Get(gameObj).onClick = LibraryGridChildEvent;
    }

    public override void OnUIHide()
    {
        // The message box is closed only if its instantiated clone is found in the scene by name.
        if (GameObject.Find("UIMessageBox(Clone)"))
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_MessageBox);
        }
        else
        {
        }
    }

    public override void OnUIShow()
    {
        // Marks menu index 3 as current while this window is shown.
        GlbUIControl.CurrentMenuIndex = 3;
    }

    public void LibraryGridChildEvent(GameObject button)
    {
        LibraryHomeWork lib = button.GetComponent<LibraryHomeWork>();
        // Clicks on objects without a LibraryHomeWork component are ignored.
        if (lib)
        {
            int id = lib.GetID();
            // Stored so that a later RectH5Msg reply is saved under this work's key.
            nowId = id;
            ShowH5(id, lib.text_Name.text, lib.text_Content.text);
        }
    }


    /// <summary>
    /// Builds the Artwork page URL from one work's stored fields. Text fields go through
    /// Uri.EscapeUriString, while ids and URLs are appended as stored. bg is "bg" plus TemplateId,
    /// so TemplateId 3 gives bg=bg3.
    /// </summary>
    String SendUrl(int id)
    {
        return
            HTTPClient.GetInstance().WebSiteUrl + "Artwork?TvThumb=" + tab.GetString(id + String.Empty, "TvThumb") +
            "&MusicId=" + tab.GetString(id + String.Empty, "MusicId") + "&VideoURL=" +
            tab.GetString(id + String.Empty, "VideoURL") + "&AudioURL=" + tab.GetString(id + String.Empty, "AudioURL") +
            "&ImgURL=" + tab.GetString(id + String.Empty, "ImgURL") + "&Title=" +
            Uri.EscapeUriString(tab.GetString(id + String.Empty, "Title")) + "&Describ=" +
            Uri.EscapeUriString(tab.GetString(id + String.Empty, "Describ")) + "&Introduce=" +
            Uri.EscapeUriString(tab.GetString(id + String.Empty, "Introduce")) + "&OrganName=" +
            Uri.EscapeUriString(tab.GetString(id + String.Empty, "OrganName")) + "&KidName=" +
            Uri.EscapeUriString(tab.GetString(id + String.Empty, "KidName")) + "&Old=" +
            Uri.EscapeUriString(tab.GetString(id + String.Empty, "Old")) + "&bg=bg" +
            tab.GetString(id + String.Empty, "TemplateId");
    }

    // 发送的id：ArtworkId(临时)v:CourseId
    String SendUrlNew(int id)
    {
        // Shorter Artwork URL that carries only MusicId, CourseId, InfantId and the same bg
        // template value.
        return
            HTTPClient.GetInstance().WebSiteUrl + "Artwork?MusicId=" + tab.GetString(id + String.Empty, "MusicId") +
            "&CourseId=" + tab.GetString(id + String.Empty, "CourseId") + "&InfantId=" +
            tab.GetString(id + String.Empty, "InfantId") + "&bg=bg" + tab.GetString(id + String.Empty, "TemplateId");
    }

    public void ClearAllItem()
    {
        GameObject grid = GameObject.Find("Idea_Grid");
        // Destroy takes effect at the end of the frame, so childCount stays constant during this
        // loop and every child is visited.
        for (int t = 0; t < grid.transform.childCount; t++)
        {
            GameObject g = grid.transform.GetChild(t).gameObject;
            Destroy(g);
        }
    }

    void ShowH5(int id, string title = "", string content = "")
    {
        UIPreView v =
            (UIPreView) UIManager.GetInstance()
                .ShowWindow(WindowID.WindowID_UIPreView);
        // The preview opens first, with this window as its return target; this window and the main
        // menu are then hidden.
        v.DoView(id, WindowID.WindowID_UIIdeaLibrary, true);
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIIdeaLibrary);
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIMainMenu);
    }

    private void OnSwipe(SwipeGesture gesture)
    {
        Debug.Log("SwipeGesture gesture detected at " + gesture.Position + ". It was sent by " + gesture.Recognizer.name);
        Vector2 move = gesture.Move;
        float velocity = gesture.Velocity;
        FingerGestures.SwipeDirection direction = gesture.Direction;
        Debug.Log("OnSwipe,move=" + move + ",velocity=" + velocity + ",direction=" + direction);

        // 下拉刷新
        if (direction == FingerGestures.SwipeDirection.Down)
        {
            // A downward swipe refreshes the list through the same gate as the refresh button.
            if (canRefresh)
            {
                canRefresh = false;
                Start();
            }
        }
        // 左边缘滑出菜单
        else if (direction == FingerGestures.SwipeDirection.Right)
        {
            // Only swipes that start within 50 of the left edge in x open the side menu, and only
            // when SideBarEnabled is set.
            if (gesture.StartPosition.x <= 50f)
            {
                GlobalControl glb_Control =
                    GameObject.Find("UIManager").GetComponent<GlobalControl>();
                if (glb_Control.SideBarEnabled)
                {
                    UIManager.GetInstance().ShowWindow(WindowID.WindowID_UISideLine);
                }
            }
        }
    }
}
