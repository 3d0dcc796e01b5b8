/*
 * Keeps a row of level toggles in step with ConfigManager.LevelDisplayState. Start first copies
 * each saved flag onto the toggle named Toggle_ plus the level, and only then attaches listeners,
 * so that initial copy triggers no save. A later toggle change writes the flag back and saves the
 * config, and switching a toggle on opens the loading window that leads to the game map.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using PriveRia;
public class UIGameMapLevel :UIBaseWindow
{
    int courseLevel;

    void Awake()
    {
    }

    void Start()
    {
        //绑定开启课程level
        BindToggleComponent();

        //初始化关卡切换
        OnLevelClick();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 绑定开关level数据
    /// </summary>
    /// <param name="index"></param>
    /// <param name="IsChecked"></param>
    private void bindToggleButton(int index, bool IsChecked)
    {
        var btnGo = GameUtility.FindDeepChild<Toggle>(gameObject, "Toggle_" + index);
        btnGo.isOn = IsChecked;
        index = courseLevel;
    }

    /// <summary>
    /// 绑定toggle组件，添加事件
    /// </summary>
    private void BindToggleComponent()
    {
        Dictionary<int, bool> LevelDisplayState = ConfigManager.GetInstance().LevelDisplayState;
        foreach (var it in LevelDisplayState)
        {
            bindToggleButton(it.Key, it.Value);
        }
    }

    private void OnLevelClick()
    {
        var btnGo = GameUtility.FindDeepChild(gameObject, "UIGameMap_BtnPanel").gameObject;
        List<Toggle> list = new List<Toggle>();
        btnGo.GetComponentsInChildren<Toggle>(list);
        foreach (var toggle in list)
        {
            Toggle temp = toggle;
            toggle.onValueChanged.AddListener((isOn) =>
            {
                // The level comes from the text after the first underscore, so Toggle_3 maps to
                // key 3; a name without a number there makes int.Parse throw.
                int index = int.Parse(temp.name.Split('_')[1]);

                ConfigManager.GetInstance().LevelDisplayState[index] = isOn;
                ConfigManager.GetInstance().Save();

                if (isOn)
                {
                    UILoading loading = (UILoading)UIManager.GetInstance().ShowWindow(WindowID.WindowID_UILoading);
                    loading.ShowLoading(WindowID.WindowID_UIGameMap, 0.3f);
                }
            });
        }
    }
}
