/*
 * Implements a selectable theme tile. Clicking it clears the selection flag on every ThemeItem
 * under the same parent, marks this tile, and writes its id and title into the current work's
 * CreativeTheme. Update repaints each tile every frame by comparing its background against the two
 * palette colors, so siblings deselected by a click fall back to the default look on their next
 * frame. setInit writes to the title Text found in Awake, so it must run after Awake. Theme id 1
 * also opens the course picker window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using PriveRia;
using WXB;

public class ThemeItem : UIBaseWindow
{
    private int themeId;
    public bool isSelected = false;
    public Image bgTheme;
    private Text themeTitleText;
    private string themeTitle;
    /// <summary>
    /// Channels are divided by 255. Update compares colors for exact equality against these fields,
    /// so a tile painted any other color is never switched by Update.
    /// </summary>
    private Color bgColorDefault=new Color(245/255f, 245/255f, 245/255f);
    private Color bgColorSelect=new Color(36/255f, 193/255f, 201 / 255f);
    private Color textColorDefault=new Color(128 / 255f, 128 / 255f, 128 / 255f);
    private Color textColorSelect=new Color(255 / 255f, 255 / 255f, 255 / 255f);
    void Awake()
    {
        bgTheme = GameUtility.FindDeepChild<Image>(gameObject, "BgImage");
        themeTitleText = GameUtility.FindDeepChild<Text>(gameObject,"Theme");
    }

    void Start()
    {
        UIEventListener.Get(gameObject).onClick = ChildClickEvent;

    }
    private void ChildClickEvent(GameObject button)
    {
        GameObject g = gameObject.transform.parent.gameObject;
        // Passing true includes inactive siblings, and the list also contains this tile, so every
        // tile under the parent is cleared before this one is set.
        List<ThemeItem> list = new List<ThemeItem>(g.GetComponentsInChildren<ThemeItem>(true));
        foreach(ThemeItem item in list)
        {
            item.isSelected = false;
        }
        isSelected = true;
        H5WorkCreativeTheme theme = H5WorkManager.GetInstance(false).h5work.CreativeTheme;
        // The int id is stored as text, so id 3 becomes "3".
        theme.Id = themeId + "";
        theme.Title = themeTitle;

        // Paints at once instead of waiting for Update to notice the flag.
        bgTheme.color = bgColorSelect;
        themeTitleText.color = textColorSelect;
        //主题选择
        if (themeId == 1)
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_UICoursePicker, null);
        }
    }
    void Update()
    {
        if (bgTheme.color == bgColorDefault && isSelected)
        {
            bgTheme.color = bgColorSelect;
            themeTitleText.color = textColorSelect;
        }
        if (bgTheme.color == bgColorSelect && !isSelected)
        {
            bgTheme.color = bgColorDefault;
            themeTitleText.color = textColorDefault;
        }
    }

    /// <summary>
    /// Uses themeTitleText, which is only assigned in Awake.
    /// </summary>
    public void setInit(int id ,string name){
        SetID(id);
        setPublishTheme(name);
    }
    public void SetID(int id)
    {
        themeId = id;
    }

    public int GetID()
    {
        return themeId;
    }
    public void setPublishTheme(string name)
    {
        themeTitleText.text = name;
        themeTitle = name;
    }
}
