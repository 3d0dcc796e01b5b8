/*
 * Lists the creative themes fetched from the server as ThemeItem prefabs in a two-column grid and
 * completes a theme pick for the publish window. Finish checks the theme on H5WorkManager's
 * current work, saves the draft and passes the theme title to UIPublicShow. Hiding this window
 * always returns to the publish window.
 */
using UnityEngine;
using PriveRia;
using UnityEngine.UI;
using SimpleJSON;
using Assets.Scripts.UIModule;

public class UIAssociatedTheme : UIBaseWindow
{

    private int nowId;               //当前点击的 分类对象标识
    public GameObject UIAssociatedTheme_Grid;
    public Vector2 UIAssociatedTheme_Grid_ContentSize;

    // Use this for initialization
    void Awake()
    {
        CanInvokeUpdateCheck = false;
        UIAssociatedTheme_Grid = GameUtility.FindDeepChild(gameObject, "UIAssociatedTheme_Grid").gameObject;
        // The original grid size is kept so that its width survives the later resize.
        UIAssociatedTheme_Grid_ContentSize = UIAssociatedTheme_Grid.GetComponent<RectTransform>().sizeDelta;
        BtnOnClick("UIAssociatedTheme_BackBtn", OnClick);
        BtnOnClick("UIAssociatedTheme_FinishBtn", OnClick);
    }

    void Start()
    {
        LoadList();
    }

    void Update()
    {

    }
    private void OnClick(GameObject go)
    {
        if (go.name == "UIAssociatedTheme_BackBtn")
        {
            OnUIHide();
        }
        else if (go.name == "UIAssociatedTheme_FinishBtn")
        {
            AssociatedTheme_FinishBtn();
        }
    }
    private void AssociatedTheme_FinishBtn()
    {
        var model = H5WorkManager.GetInstance().h5work;
        // A theme Id of "1" is refused with a toast, and nothing is saved.
        if(model.CreativeTheme.Id == "1")
        {
            Toast mtoast = Toast.GetInstance("请选择程式巧思课程!");
            mtoast.DisplayUnityToast("Canvas", 3f, string.Empty, -400);
            return;
        }
        // The draft is saved before the publish window is shown.
        H5WorkManager.GetInstance().SaveDraft();
        var creative = model.CreativeTheme;
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIPublicShow);
        // After ShowWindow, GetGameWindow fetches the publish window. This window hides itself
        // only if that window's callback returns true.
        UIPublicShow win = (UIPublicShow)UIManager.GetInstance().GetGameWindow(WindowID.WindowID_UIPublicShow);

        var backCreative = win.CallBackCreativeThemePicker(creative.Title);
        if (backCreative)
        {
            OnUIHide();
        }
    }
    public void LoadList()
    {
        // The request has no body, and a failure is only logged.
        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_GetH5WorkCreativeTheme, null, new MsgHandler(RectListMsg),
            false, string.Empty, (n) =>
            {
                Debug.Log("Fail parser");
            }));
    }
    private void RectListMsg(SimpleJSON.JSONNode N)
    {
        string Message = (string)N["Message"];
        if (Message == "OK")
        {
            // Each entry of Data becomes one item; items already in the grid remain.
            int Count = N["Data"].Count;
            for (int i = 0; i < Count; i++)
            {
                SimpleJSON.JSONNode child = N["Data"][i];
                int themeId = child["Id"].AsInt;
                string themeName = child["Name"].Value;
                AddThemeItem(themeId, themeName);
            }
            int count_child = UIAssociatedTheme_Grid.transform.childCount;
            // The height is 470 per row of two, using integer division. For example, 5 items give
            // (5 + 1) / 2 = 3 rows, which is 1410 high.
            UIAssociatedTheme_Grid.GetComponent<RectTransform>().sizeDelta = new Vector2(UIAssociatedTheme_Grid_ContentSize.x, (count_child + 1) / 2 * 470);
        }
    }
    private void AddThemeItem(int id,string titel)
    {
        string path = UIResourceDefine.UIPrefabPath + "ThemeItem";
        GameObject prefab = Resources.Load<GameObject>(path);
        GameObject go = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
        ThemeItem _item = go.GetComponent<ThemeItem>();
        _item.setInit(id, titel);
        go.transform.SetParent(UIAssociatedTheme_Grid.transform);
        go.transform.localScale = Vector3.one;
    }
    public override void OnUIHide()
    {
        // Hiding always reshows the publish window and passes it the current menu window id.
        UIManager.GetInstance().HideWindow(WindowID.WindowID_UIAssociatedTheme);
        UIPublicShow win = (UIPublicShow)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIPublicShow);
        win.SetReturnWindowId(GlbUIControl.CurrentMenuWindowID,true);
    }
}
