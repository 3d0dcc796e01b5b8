/*
 * Builds the AR category menu from the levels the current infant has unlocked, fetched once in
 * Awake. Each returned entry is kept in purchaseData and shown as a row in a recycling
 * LoopListView, followed by one extra blank row. Rows are reused between data slots and the blank
 * slot, so CreateCategotyLevelItem repairs each row's size and components as it hands it out.
 */
using System;
using Assets.Scripts.UIModule;
using PriveRia;
using HighlightingSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using SimpleJSON;
using SuperScrollView;
using PureMVC.Patterns;

public class UIARGameMenu : PriveRia.UIBaseWindow
{
    int CurrCourseType = 0;
    LoopListView loopListView;
    private GameObject ARGameMenu_Grid;
    RectTransform rectTransform;
    /// <summary>
    /// The size of a real data row, remembered so a recycled blank row can be given it back.
    /// </summary>
    Vector2 rowSize; //数据行的大小
    private List<JSONNode> purchaseData = new List<JSONNode>();

    void Awake()
    {
        loopListView = PriveRia.GameUtility.FindDeepChild<LoopListView>(gameObject, "UIARGameMenu_ScrollView");
        ARGameMenu_Grid = GameUtility.FindDeepChild(gameObject, "ARGameMenu_Grid").gameObject;
        LoadARCategoryList();//加载数据
    }
    private void onDragingAction()
    {

    }


    //加载menu列表数据
    void LoadARCategoryList()
    {
        UnlockedCourseLevels msg = new UnlockedCourseLevels();
        msg.infantId = GameUtility.ToInt(ConfigManager.GetInstance().obj.InfantId, 0);

        StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_GetUnlockedCourseARMenuList, msg, this.CategoryList, true, null, null, "1.2"));
    }



    // Use this for initialization
    void Start()
    {

    }

    void CategoryList(JSONNode N)
    {

        // ReturnCode 1 means success. On failure a toast is shown, but the list is still set up,
        // holding only the blank row.
        int resCode = N["ReturnCode"].AsInt;
        if (resCode == 1)
        {
            for (int i = 0; i < N["Data"].Count; i++)
            {
                purchaseData.Add(N["Data"].AsArray[i]);

            }
        }
        else
        {
            Toast tos = Toast.GetInstance("获取已购课程失败");
            tos.DisplayUnityToast("Canvas", 1.5f, string.Empty, -280f);
        }

        // The extra item is the 200-tall blank row after the last category.
        loopListView.InitListView(purchaseData.Count + 1, CreateCategotyLevelItem);
        // Moves the grid content back to the origin after the list is rebuilt.
        ARGameMenu_Grid.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
    }

    LoopListViewItem CreateCategotyLevelItem(LoopListView listView, int index)
    {
        if (index < 0)
        {
            return null;
        }

        LoopListViewItem item = listView.NewListViewItem("UIARGameMenu_Item");
        UIARGameMenu_Item menuItem = item.GetComponent<UIARGameMenu_Item>();

        if (index < purchaseData.Count)
        {
            rectTransform = menuItem.GetComponent<RectTransform>();
            // A height of 200 marks a row last used as the blank spacer, so it takes back the
            // remembered data-row size; any other height is recorded as rowSize.
            if (rectTransform.sizeDelta.y == 200)
            {
                rectTransform.sizeDelta = rowSize;
            }
            else
            {
                rowSize = rectTransform.sizeDelta;
            }


            menuItem.categoryLevel = purchaseData[index]["Level"].AsInt;
            // The cover URL comes from the entry's Theme and Level; for example, Theme 2 and Level
            // 3 give .../ARMenu/2_3.png.
            menuItem.setCourseImage(string.Format(HTTPClient.GetInstance().OssUrl + "CourseResourcesFile/CourseLevelFile/ARMenu/{0}_{1}.png",
                purchaseData[index]["Theme"].AsInt, purchaseData[index]["Level"].AsInt));
            menuItem.setCourseType(purchaseData[index]["CourseType"].AsInt);
            menuItem.setLevel(purchaseData[index]["Level"].AsInt);
        }
        else
        {
            RectTransform obj = menuItem.gameObject.GetComponent<RectTransform>();
            // The blank row spans the screen width, and destory strips its button and images so it
            // can't be tapped.
            obj.sizeDelta = new Vector2(Screen.width, 200);
            menuItem.destory();
        }
        return item;
    }

    // Update is called once per frame
    void Update()
    {



    }

}
