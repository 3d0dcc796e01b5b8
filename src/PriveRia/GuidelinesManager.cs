/*
 * Shows each page's guide overlay at most once per install, keeping the pages already shown in a
 * set mirrored to PlayerPrefs. Init must run before ShowGuide: the set starts empty, and each
 * ShowGuide writes the whole set back over the stored list. ShowGuide records and saves the page
 * first, then builds the overlay and wires its close button to destroy it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PriveRia
{
    // 新手指引：每个页面第一次打开时在窗体上盖一层指引（预制体 GuideMask，文字 GuideMask_Text，关闭按钮 GuideMask_CloseBtn）；
    // 显示过的页面记在 PlayerPrefs 的 GuideShownPages（以逗号分隔）
    public class GuidelinesManager
    {
        private const string ShownKey = "GuideShownPages";

        private static GuidelinesManager instance;

        private readonly HashSet<string> shownPages = new HashSet<string>();

        public static GuidelinesManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GuidelinesManager();
                }
                return instance;
            }
        }

        // 启动时读取显示过的页面
        public void Init(MonoBehaviour owner)
        {
            shownPages.Clear();
            // A missing or empty key gives no entries, since empty parts are removed.
            shownPages.UnionWith(PlayerPrefs.GetString(ShownKey).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        }

        // 页面没显示过指引时显示一次
        public void ShowGuide(MonoBehaviour window, AppGuidePagesId page)
        {
            // HashSet.Add returns false for a page already in the set, so a repeat call does
            // nothing.
            if (!shownPages.Add(page.ToString()))
            {
                return;
            }
            PlayerPrefs.SetString(ShownKey, string.Join(",", shownPages));
            PlayerPrefs.Save();

            GameObject mask = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(UIResourceDefine.UIPrefabPath + "GuideMask"));
            mask.name = "GuideMask";
            mask.transform.SetParent(window.transform);
            mask.transform.localScale = Vector3.one;
            // Made the last sibling so the overlay draws above the rest of the window. The prefab
            // must hold a Text and a Button under these names, or the next lines throw.
            mask.transform.SetAsLastSibling();
            GameUtility.FindDeepChild<Text>(mask, "GuideMask_Text").text = GuideText(page);
            GameUtility.FindDeepChild<Button>(mask, "GuideMask_CloseBtn").onClick.AddListener(() => UnityEngine.Object.Destroy(mask));
        }

        private static string GuideText(AppGuidePagesId page)
        {
            switch (page)
            {
                case AppGuidePagesId.CourseDetails:
                    return "先看视频学一学，完成作品后点击“开始AR游戏”，扫一扫作品让它动起来吧！";
                case AppGuidePagesId.CourseChildrenDetails:
                    return "跟着视频一步一步做，完成你的手工作品吧！";
                default:
                    return "点击亮起的关卡，开始今天的课程吧！";
            }
        }
    }
}
