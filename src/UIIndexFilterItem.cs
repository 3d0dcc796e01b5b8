/*
 * Holds one filter option's id and label; Awake finds two Text children by name, and setInit
 * stores the id and writes the same label into the normal text and the checked text.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using PriveRia;

public class UIIndexFilterItem : UIBaseWindow
{
    private Text Item_Text_Checked;
    private Text Item_Text;
    public string ItemText;
    public int ItemId;
    
    void Awake()
    {
        // Both lookups must succeed before setPublishTheme runs, because it writes to both fields
        // without checking for null.
        this.Item_Text = GameUtility.FindDeepChild<Text>(gameObject, "Item_Text");
        this.Item_Text_Checked = GameUtility.FindDeepChild<Text>(gameObject, "Item_Text_Checked");
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 设置
    /// </summary>
    public void setInit(int id, string name)
    {
        this.SetID(id);
        this.setPublishTheme(name);
    }
    
    public void SetID(int id)
    {
        ItemId = id;        
    }
    public int GetID()
    {
        return ItemId;
    }

    public void setPublishTheme(string name)
    {
        ItemText = name;
        this.Item_Text.text = name;
        this.Item_Text_Checked.text = name;
    }

}
