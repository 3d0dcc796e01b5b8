/*
 * Runs the comment window with two tabs. SearchType 0 lists others' comments and 1 lists the
 * user's own. Choosing a tab clears the grid, fetches the list for that SearchType and recolours
 * the tab headers. RectLoadCommentList turns each returned entry into a MyComment or OtherComment
 * prefab under UIComment_Grid, then resizes the grid to fit. Start opens on tab 0. Back or a right
 * swipe returns to the side-line window.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PriveRia;
using SimpleJSON;

public class UIComment : UIBaseWindow
{
    [HideInInspector]
    public GlobalControl glb_Control;

    public GameObject NoContent;

    public GameObject UIComment_Grid;

    Text MyCommentTitel;
    Text OtherCommentTitel;
	Image MyCommentLine;
	Image OtherCommentLine;


    public Vector2 UIComment_Grid_ContentSize;

    int nowId;

    public int SearchType;

    private bool canRefresh;

    public UIComment()
        : base(WindowChangeAnimation.Show)
    {

    }

    void Awake()
    {
        CanInvokeUpdateCheck = false;
        BtnOnClick("UIComment_BackBtn", OnClick);
        BtnOnClick("OtherComment", OnClick);
        BtnOnClick("MyComment", OnClick);
        // NoContent is the parent object of the "NoContent" text. It is toggled whenever a fetch
        // yields nothing or fails.
        NoContent = GameUtility.FindDeepChild<Text>(gameObject,"NoContent").gameObject;
        MyCommentTitel = GameUtility.FindDeepChild<Text>(gameObject, "MyComment_Titel");
		MyCommentLine = GameUtility.FindDeepChild<Image> (gameObject, "MyComment_BottomLine");
        OtherCommentTitel = GameUtility.FindDeepChild<Text>(gameObject, "OtherComment_Titel");
		OtherCommentLine = GameUtility.FindDeepChild<Image> (gameObject, "OtherComment_BottomLine");



        UIComment_Grid = GameUtility.FindDeepChild(gameObject, "UIComment_Grid").gameObject;

        // The grid's original size is saved once, so later resizes can keep its width while
        // replacing its height.
        this.UIComment_Grid_ContentSize = this.UIComment_Grid.GetComponent<RectTransform>().sizeDelta;

		canRefresh = true;
    }

    void Start()
    {
        SearchType = 0;
        ClearAllItem();
        LoadList();
    }

    void Update()
    {

    }

    void OnClick(GameObject go)
    {
        if (go.name == "UIComment_BackBtn")
        {
            OnUIHide();
        }
        else if (go.name == "OtherComment")
        {
            // Clearing happens before the request goes out, so old rows never sit alongside rows
            // of the other tab.
            SearchType = 0;
            ClearAllItem();
            LoadList();
            // The chosen tab gets a teal title and underline. The other tab gets a dark grey title
            // and a white underline.
            this.MyCommentTitel.color = new Color(0.2f, 0.2f, 0.2f);
			this.MyCommentLine.color = new Color (1, 1, 1);

            this.OtherCommentTitel.color = new Color(0.14f, 0.72f, 0.79f);
			this.OtherCommentLine.color = new Color (0.14f, 0.72f, 0.79f);

        }
        else if (go.name == "MyComment")
        {
            SearchType = 1;
            this.ClearAllItem();
            this.LoadList();
            this.MyCommentTitel.color = new Color(0.14f, 0.72f, 0.79f);
			this.MyCommentLine.color = new Color (0.14f, 0.72f, 0.79f);

			this.OtherCommentLine.color = new Color (1, 1, 1);
            this.OtherCommentTitel.color = new Color(0.2f,0.2f,0.2f);
        }
    }

    public void LoadList()
    {
        string InfantId = ConfigManager.GetInstance().obj.InfantId;

        // Without an infant id nothing is requested, and the grid stays as ClearAllItem left it.
        if (InfantId == string.Empty)
        {
            return;
        }

        AllCommentList packet = new AllCommentList();

        packet.SearchType = SearchType;
        packet.ParentType = -1;

        // InfantId must be a decimal integer string here, because int.Parse throws otherwise.
        packet.InfantId = int.Parse(InfantId);
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_CommentMyList, packet, RectLoadCommentList, true, string.Empty, (JSONNode n) =>
        {
            Debug.Log("Fail parser");
            NoContent.SetActive(true);
        }));
    }

    void RectLoadCommentList(JSONNode N)
    {
        string Message = (string)N["Message"];

        // Only a reply whose Message is exactly "OK" is rendered. Anything else just shows the
        // empty-state object.
        if (Message == "OK")
        {
            // Loading the list counts as reading it, so the unread counter is zeroed and saved
            // before the rows are built.
            ConfigManager.GetInstance().obj.UnReadCommentCount = 0;

            ConfigManager.GetInstance().Save();

            int count =  N["Data"]["CommentList"].Count;

            if (count == 0)
            {
                NoContent.SetActive(true);
            }
            else
            {
                NoContent.SetActive(false);

                for (int i = 0; i < count; i++)
                {
                    var item = N["Data"]["CommentList"][i];

                    int Id = item["Id"].AsInt;
                    string OwnerAvatar = (string)item["OwnerAvatar"];
                    string OwnerUserName = (string)item["OwnerUserName"];
                    string OwnerUserId = (string)item["OwnerUserId"];

                    string ToUserName = (string)item["ToUserName"];
                    string ToUserId = (string)item["ToUserId"];
                    string ContentTitle = (string)item["ContentTitle"];
                    string CommentText = (string)item["CommentText"];
                    int ContentId = item["ContentId"].AsInt;
                    int ContentType = item["ContentType"].AsInt;
                    string CommentDate = (string)item["CommentDate"];

                    // Missing dates and the literal "null" become empty. Other dates are
                    // re-rendered, so "2020-01-02T03:04:05" shows as "2020-01-02 03:04".
                    CommentDate = string.IsNullOrEmpty(CommentDate) || CommentDate=="null" ? string.Empty : System.DateTime.Parse(CommentDate).ToString("yyyy-MM-dd HH:mm");

                    if (SearchType == 0)
                    {
                        // The other-comments row also carries the reply target's name. The
                        // own-comments row does not.
                        AddOtherCommentItem(Id, OwnerAvatar, OwnerUserName, ContentTitle, CommentText, CommentDate, ToUserName, ContentType, ContentId);
                    }
                    else
                    {
                        AddMyCommentItem(Id, OwnerAvatar, OwnerUserName, ContentTitle, CommentText, CommentDate, ContentType, ContentId);
                    }


                }

                int childCount = UIComment_Grid.transform.childCount;

                // Each row gets 530 units of height, so 4 rows make a grid 2120 tall. The width
                // stays as captured in Awake.
                UIComment_Grid.GetComponent<RectTransform>().sizeDelta = new Vector2(UIComment_Grid_ContentSize.x, childCount * 530);
            }
        }
        else
        {
            NoContent.SetActive(true);
        }
    }


    void AddMyCommentItem(int id ,string icon , string userName , string courseName, string content, string date, int contentType, int contentID)
    {
        string path = UIResourceDefine.UIPrefabPath + "MyComment";
        GameObject prefab = (GameObject)Resources.Load(path);
        // Each row is loaded from Resources and parented to the grid. Its scale is reset to one so
        // the grid's scale does not distort it.
        GameObject go = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
        MyComment item = go.GetComponent<MyComment>();
        item.SetInit(id,icon, userName, courseName, content, date, contentType, contentID);
        go.transform.SetParent(UIComment_Grid.transform);
        go.transform.localScale = Vector3.one;
    }

    void AddOtherCommentItem(int id, string icon, string userName, string courseName, string content, string date, string toSomeOne, int contentType, int contentID)
    {
        string path = UIResourceDefine.UIPrefabPath + "OtherComment";
        GameObject prefab = (GameObject)Resources.Load(path);
        GameObject go = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
        OtherComment item = go.GetComponent<OtherComment>();
        item.SetInit(id,icon, userName, courseName, content, date, toSomeOne, contentType, contentID);
        go.transform.SetParent(UIComment_Grid.transform);
        go.transform.localScale = Vector3.one;
    }

    public void ClearAllItem()
    {
        // Destroy is deferred to the end of the frame, so childCount stays the same during the
        // loop and every child is visited.
        for (int i = 0; i < UIComment_Grid.transform.childCount; i++)
        {
            GameObject go = UIComment_Grid.transform.GetChild(i).gameObject;
            Destroy(go);
        }
    }

    public override void OnUIHide()
    {
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_UISideLine);
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIComment);
    }

    void OnSwipe(SwipeGesture gesture)
    {
        FingerGestures.SwipeDirection direction = gesture.Direction;

        if (direction == FingerGestures.SwipeDirection.Right)
        {
            this.OnUIHide();
        }
    }

    public override void OnUIShow()
    {

    }

}
