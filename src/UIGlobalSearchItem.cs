/*
 * Header panel for one result group, showing the group's type name and wiring its more button by
 * numeric type. UIGlobalSearch instantiates one panel per response group, calls setItemTypeId
 * once, and fills SubItemsGrid with rows. Type 0 opens the home menu through the loading window,
 * and type 1 hides the search and shows the home and main menu windows. Type 2 hides the button,
 * and any other type leaves it without a listener.
 */
using UnityEngine.UI;
using UnityEngine;
using PriveRia;

public class UIGlobalSearchItem : MonoBehaviour
{
    public Text ItemTitleText;    //标题    
    public GameObject SubItemsGrid; // 子 Item 在此Grid里面生成

    private string TypeName;    //  相关类型

    private Button UIGlobalSearchItemMoreBtn;   // 加载更多的按钮
    private GameObject UIGlobalSearchItemMoreBtnObj;    // 加载更多的GameObject

    void Awake()
    {
        TypeName = string.Empty;
        UIGlobalSearchItemMoreBtnObj = GameUtility.FindDeepChild(this.gameObject, "UIGlobalSearchItemMoreBtn").gameObject;
        UIGlobalSearchItemMoreBtn = UIGlobalSearchItemMoreBtnObj.GetComponent<Button>();
    }

    public void setItemTypeId(int searchType,string typeName)
    {
        TypeName = typeName;
        this.SetItemTitleText(typeName);

        // 根据类型添加 更多按钮 对应的委托事件
        if (searchType == 0)    // 课程          
        {
            // Listeners are added, not replaced, so a second setItemTypeId call on one instance
            // would attach both actions.
            UIGlobalSearchItemMoreBtn.onClick.AddListener(() => {
                var ld = (UILoading)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UILoading);
                ld.ShowLoading(WindowID.WindowID_UIHomeMenu, 0.6f, ScreenOrientation.LandscapeLeft, false, null);

                UIManager.GetInstance().HideWindow(WindowID.WindowID_UIGlobalSearch);
            });

        }else if (searchType == 1)  // 话题
        {
            UIGlobalSearchItemMoreBtn.onClick.AddListener(() => {
                UIManager.GetInstance().HideWindow(WindowID.WindowID_UIGlobalSearch);
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Home);
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIMainMenu);
            });
        }        
        else if (searchType == 2)   // 新闻
        {
            UIGlobalSearchItemMoreBtnObj.SetActive(false);
        }
    }

    /// <summary>
    /// 设置标题
    /// </summary>
    /// <param name="str"></param>
    private void SetItemTitleText(string str)
    {
        if (string.IsNullOrEmpty(str) || str == "null") { str = string.Empty; }
        ItemTitleText.text = str;
    }
}
