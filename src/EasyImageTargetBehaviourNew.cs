/*
 * Hooks the EasyAR found and lost events for one image target and forwards them to the UIScreen
 * window, which shows or fixes the model whose name equals this target's Name. Awake fills an
 * empty Name from the GameObject name before subscribing.
 */
using UnityEngine;
using EasyAR;
using PriveRia;

/// <summary>
/// 课程的 EasyAR 识别图：Name 是识别图名字，也是其下 AR 模型的名字
/// 识别到或丢失卡片时通知 UIScreen 显示模型或固定模型
/// </summary>
public class EasyImageTargetBehaviourNew : ImageTargetBehaviour
{
    private const string TargetPrefix = "ImageTarget_";
    private const string CloneSuffix = "(Clone)";

    void Awake()
    {
        if (string.IsNullOrEmpty(Name))
        {
            Name = TargetName(gameObject.name);
        }
        TargetFound += OnTargetFound;
        TargetLost += OnTargetLost;
    }

    // 物体名 "ImageTarget_<名字>"，或从资源包实例化的 "<名字>(Clone)"
    private static string TargetName(string objectName)
    {
        string name = objectName;
        if (name.EndsWith(CloneSuffix))
        {
            // The suffix is cut before the prefix, so "ImageTarget_Earth(Clone)" becomes "Earth";
            // a name with neither is kept as it is.
            name = name.Substring(0, name.Length - CloneSuffix.Length);
        }
        if (name.StartsWith(TargetPrefix))
        {
            name = name.Substring(TargetPrefix.Length);
        }
        return name;
    }

    // EasyAR 识别到卡片
    void OnTargetFound(ImageTargetBaseBehaviour target)
    {
        UIScreen screen = UIManager.GetInstance().GetGameWindow(WindowID.WindowID_UIScreen) as UIScreen;
        // Nothing happens unless the UIScreen window exists and reports an AR object.
        if (screen != null && screen.HasARObj())
        {
            screen.ShowLoadObj(Name);
        }
    }

    // EasyAR 丢失卡片：模型固定在原处（脱卡）
    void OnTargetLost(ImageTargetBaseBehaviour target)
    {
        UIScreen screen = UIManager.GetInstance().GetGameWindow(WindowID.WindowID_UIScreen) as UIScreen;
        if (screen != null && screen.HasARObj())
        {
            screen.HideObj(Name);
        }
    }
}
