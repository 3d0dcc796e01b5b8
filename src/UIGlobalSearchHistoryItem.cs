/*
 * Shows one search history keyword. Awake gives it an empty record so SearchHistoryObj is set
 * before setItem runs, and an empty or literal "null" keyword displays as blank.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.UIModule;
using PriveRia;

public class UIGlobalSearchHistoryItem : MonoBehaviour
{
    public Text KeyWorkText;    // 关键字的显示

    [HideInInspector]
    public SearchHistory SearchHistoryObj;  // 对象对应的数据

    void Awake()
    {        
        SearchHistoryObj = new SearchHistory();
    }

    public void setItem(SearchHistory model)
    {
        SearchHistoryObj = model;
        this.SetItemTitleText(SearchHistoryObj.KeyWord);
    }

    private void SetItemTitleText(string str)
    {
        if (string.IsNullOrEmpty(str) || str == "null") { str = string.Empty; }
        KeyWorkText.text = str;
    }
}
