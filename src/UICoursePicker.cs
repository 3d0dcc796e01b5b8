/*
 * Runs a course picker for a work draft. Level toggles write their on/off state to ConfigManager's
 * LevelDisplayState and reload the course grid. CreateItem builds one CourseName row per course
 * and shows only rows whose level is enabled. Tapping a row selects it; tapping the same row
 * again, or pressing Finish, stores the course in the H5 work draft and hands over to the publish
 * window. Showing the window reloads the grid for the first enabled level.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

using PriveRia;
using System.Collections.Generic;

public class UICoursePicker : UIBaseWindow
{
    [HideInInspector]
    public GlobalControl glb_Control;

    [HideInInspector]
    public Transform ar_Grid;

    public GameObject scrollbar;
    public GameObject content;
    public GameObject scrollView;
    public Vector2 contentSize;
    private CourseName selectedItem;
    int VisableHomeworkCount;
    bool forceRefresh;
    /// <summary>
    /// GameObject.Find only finds active objects, so the toggle named "Toggle_" plus the index must
    /// be active when this runs.
    /// </summary>
    void bindToggleButton(int index, bool IsChecked)
    {
        Toggle button = GameObject.Find("Toggle_" + index).GetComponent<Toggle>();
        button.isOn = IsChecked;
    }

    void BindToggleComponent()
    {
        Dictionary<int, bool> dic = ConfigManager.GetInstance().CourseNameLevel;
        foreach (var item in dic)
        {
            bindToggleButton(item.Key, item.Value);
        }
    }

    void Awake()
    {
        glb_Control = GameObject.Find("UIManager").GetComponent<GlobalControl>();

        BtnOnClick("UICoursePicker_FinishBtn", OnClick);
        BtnOnClick("UICoursePicker_CancelBtn", OnClick);

        content = GameUtility.FindDeepChild(gameObject, "Course_Grid").gameObject;
        scrollView = GameUtility.FindDeepChild(gameObject, "UIAR_ScrollView").gameObject;

        contentSize = content.GetComponent<RectTransform>().sizeDelta;
    }

    void Start()
    {
        this.UIanimation = WindowChangeAnimation.Show;

        List<Toggle> list = new List<Toggle>();
        this.GetComponentsInChildren<Toggle>(list);

        //绑定默认值
        list[3].isOn = true;

        //注册事件
        int index = ConfigManager.GetInstance().LevelDisplayState.FirstOrDefault(x=>x.Value).Key;
        
        foreach (var button in list)
        {
            // Toggle names must contain an underscore followed by an integer, such as "Toggle_3"
            // giving level 3, or int.Parse throws.
            int level = int.Parse(button.name.Split(new char[] { '_' })[1]);

            if (index == level)
            {
                button.isOn = true;
            }
           
            button.onValueChanged.AddListener((isOn) =>
            {

                ConfigManager.GetInstance().LevelDisplayState[level] = isOn;
                ConfigManager.GetInstance().Save();
                // Every change is saved, but only switching a level on reloads the grid.
                if (isOn)
                {
                    RefreshItem(level);
                }
            });


        }

    }

    void OnClick(GameObject go)
    {
        if (go.name == "UICoursePicker_FinishBtn")
        {
            CoursePicker_Finish();
        }
        if (go.name == "UICoursePicker_CancelBtn")
        {
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UICoursePicker);
        }
    }


    private void CoursePicker_Finish()
    {
        // Finishing needs a selected row. Without one, a toast is shown and the draft is left
        // unchanged.
        if (selectedItem == null)
        {
            Assets.Scripts.UIModule.Toast.GetInstance("请选择程式巧思课程!").DisplayUnityToast("Canvas", 3f, string.Empty, -400);
            return;
        }

        H5WorkCourse item = selectedItem.GetH5WorkCourse();
        H5WorkManager.GetInstance().h5work.WorkCourse = item;
        //更新作品草稿   
        H5WorkManager.GetInstance().SaveDraft();


        H5WorkCreativeTheme h5theme = H5WorkManager.GetInstance().h5work.CreativeTheme;


        UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIPublicShow);
        UIPublicShow window = (UIPublicShow)UIManager.GetInstance().GetGameWindow(WindowID.WindowID_UIPublicShow);
        // The picker closes only when the publish window accepts the draft's creative theme title.
        // On false it stays open.
        bool bResult = window.CallBackCreativeThemePicker(h5theme.Title);

        if (bResult == true)
        {
            window.SetReturnWindowId(GlbUIControl.CurrentMenuWindowID, true);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UIAssociatedTheme);
            UIManager.GetInstance().HideWindow(WindowID.WindowID_UICoursePicker);
        } 
    }
    /// <summary>
    /// scrollbar event
    /// </summary>
    public void ScorllBarEvent()
    {
        // Vertical scrolling is turned on only when ar_Grid has at least two children.
        if (ar_Grid.childCount > 1)
        {
            scrollbar.GetComponent<ScrollRect>().vertical =  true;
        }
        else
        {
            scrollbar.GetComponent<ScrollRect>().vertical =  false;
        }
    }

    void RefreshItem(int level)
    {

        this.ClearAllItem();
        
        // Zero or negative means no specific level, so the first enabled level is used instead.
        // That can still be 0 when no level is enabled.
        if(level <= 0)
        {
            level = ConfigManager.GetInstance().LevelDisplayState.FirstOrDefault(x=>x.Value).Key;
        }

        StartCoroutine(
            ClassRoomManager.GetInstance().LoadList(this, level, 0, (Dictionary<int, CourseInfo> data) =>
            {
                CreateItem(data);

                adjustScrollViewHeight();
            },false,API_VER.VER_11));

        
    }

    public void ClearAllItem()
    {
        Transform contentTransform = GameUtility.FindDeepChild(gameObject, "Course_Grid");

        // Passing true also finds inactive rows, which CreateItem hides for disabled levels. The
        // tag search below sees active objects only.
        CourseName[] itemList =  contentTransform.GetComponentsInChildren<CourseName>(true);
        
        for (int i = 0; i < itemList.Length; ++i)
        {
            GameObject go = itemList[i].gameObject;
            if (go != null)
            {
                Destroy(go);
            }
        }


        GameObject[] gos = GameObject.FindGameObjectsWithTag("courseNamePrefab");

        if (gos != null)
        {
            foreach (var go in gos)
            {
                Destroy(go);
            }
        }
    }

    public void CreateItem(Dictionary<int, CourseInfo> all)
    {
        VisableHomeworkCount = 0;
        GameObject noMessagePanel = GameUtility.FindDeepChild(gameObject, "No_Message_Panel").gameObject;

        // An empty result shows the no-message panel and creates no rows. The existing rows were
        // already cleared by RefreshItem.
        if (all.Count == 0)
        {
            if (!noMessagePanel.activeSelf)
            {
                noMessagePanel.SetActive(true);
            }
            return;
        }

        if (noMessagePanel.activeSelf)
        {
            noMessagePanel.SetActive(false);
        }

        

        foreach (var info in all)
        {
            CourseInfo item = info.Value;

            string path = UIResourceDefine.UIPrefabPath + "CourseName";
            GameObject prefab = Resources.Load<GameObject>(path);
            GameObject go = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            go.tag = "courseNamePrefab";
            // Names are numbered from the visible count, so with two rows already visible the next
            // one is named "courseNamePrefab_3".
            go.name = "courseNamePrefab_" + (VisableHomeworkCount + 1);
            CourseName script = go.GetComponent<CourseName>();
            script.SetID(int.Parse(item.Id));
            script.SetImg(item.Thumb,forceRefresh);
            script.SetHomeWork(item.Title);
            
            Transform contentTransform = GameUtility.FindDeepChild(gameObject, "Course_Grid");
            go.transform.SetParent(contentTransform);
            go.transform.localScale = Vector3.one;

            // The click handler is assigned only if none is set yet, so the row never gets a
            // second handler.
            if (UIEventListener.Get(go).onClick == null)
            {
                UIEventListener.Get(go).onClick = GridChildEvent;
            }

            // Rows for disabled levels are still created but kept inactive, and they do not count
            // toward VisableHomeworkCount.
            if (!ConfigManager.GetInstance().LevelDisplayState[item.Levels])
            {
                script.gameObject.SetActive(false);
            }
            else
            {
                script.SetCourseLevel(item.Levels);
                script.gameObject.SetActive(true);
                ++VisableHomeworkCount;
            }
        }
    }

    public void GridChildEvent(GameObject button)
    {
        // The earlier selection is reset to white before the tapped row is turned light grey.
        if (selectedItem != null)
        {
            selectedItem.SetColor(new Color(1f, 1f, 1f));
        }

        CourseName item = button.GetComponent<CourseName>();
        item.SetColor(new Color(0.89f, 0.89f, 0.89f));
        // A second tap on the already-selected row, matched by ID, acts as Finish. A tap on a
        // different row just moves the selection.
        if (selectedItem != null && selectedItem.GetID() == item.GetID())
        {
            this.CoursePicker_Finish();
        }
        else
        {
            selectedItem = item;
        }
    }

    private void adjustScrollViewHeight()
    {
        float androidHeight = Screen.height - GameUtility.GetAndroidHeight();

        float screenWH = ((float)Screen.height / Screen.width);
        float logicWH = GameUtility.LogicHeight / GameUtility.LogicWidth;

        float screenHeight = GameUtility.LogicHeight;
        screenHeight = GameUtility.LogicHeight * (screenWH / logicWH) + androidHeight;
    }


    public override void OnUIShow()
    {
        CanInvokeUpdateCheck = false;
        // Passing 0 makes RefreshItem choose the first enabled level, and the toggles are then
        // synced from CourseNameLevel.
        this.RefreshItem(0);
        this.BindToggleComponent();

        float androidHeight = Screen.height - GameUtility.GetAndroidHeight();

        float screenWH = ((float)Screen.height / Screen.width);
        float logicWH = GameUtility.LogicHeight / GameUtility.LogicWidth;

        float screenHeight = GameUtility.LogicHeight;
        screenHeight = GameUtility.LogicHeight * (screenWH / logicWH) + androidHeight;

    }



}
