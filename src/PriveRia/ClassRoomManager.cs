/*
 * A lazily created singleton that holds the current course and the navigation state shared between
 * screens, plus a cache of course-card lists. LoadList is a coroutine that the caller runs. It
 * requests one list, turns each entry into a CourseInfo through ReadCourse keyed by its numeric
 * Id, and caches the result under level, type and filter. When the request fails it falls back to
 * the cached list or to an empty one. ReadCourse maps JSON fields to CourseInfo properties by
 * reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using SimpleJSON;
using UnityEngine;

namespace PriveRia
{
    // 课堂：当前课程与页面跳转状态，按级别和类型加载课程列表
    public class ClassRoomManager
    {
        private static ClassRoomManager instance;

        // 课程列表缓存，键为 "级别_类型_进阶筛选"
        private readonly Dictionary<string, Dictionary<int, CourseInfo>> courseLists = new Dictionary<string, Dictionary<int, CourseInfo>>();

        #region 当前课程
        // 当前课程 ID（9999 为测试课程）
        public int CurrCourseId { get; set; }

        public int CurrCourseLevel { get; set; }

        // 课程类型：0 巧思，1 神笔
        public int CurrCourseType { get; set; }

        public CourseInfo CurrCourse { get; set; }

        // 返回的窗体
        public WindowID PreWindowID { get; set; }

        // AR/加载结束后显示的窗体及屏幕方向
        public WindowID CurrentWindowID { get; set; }

        public ScreenOrientation CurrentScreenOrientation { get; set; }

        // AR：可以放置平面；动画数据已取到
        public bool canInitPlane { get; set; }

        public bool isGetJson { get; set; }
        #endregion

        public static ClassRoomManager GetInstance()
        {
            if (instance == null)
            {
                instance = new ClassRoomManager();
            }
            return instance;
        }

        private ClassRoomManager()
        {
            CurrCourse = new CourseInfo();
            PreWindowID = WindowID.WindowID_UIGameMap;
            CurrentWindowID = WindowID.WindowID_UIDetailedCourse;
            CurrentScreenOrientation = ScreenOrientation.Portrait;
        }

        #region 课程列表
        // 协程：取某级别、某类型的课程卡列表（arFilter 为 true 只要进阶课程），按课程 ID 回调；请求失败时回调上次取到的列表
        public IEnumerator LoadList(MonoBehaviour owner, int level, int type, Action<Dictionary<int, CourseInfo>> onLoaded, bool arFilter = false, string apiVersion = "1.0")
        {
            // Example key: level 2, type 1 and arFilter false give "2_1_False", because a bool
            // formats as True or False.
            string key = level + "_" + type + "_" + arFilter;
            SearchCourseCardList request = new SearchCourseCardList();
            request.InfantId = ConfigManager.GetInstance().obj.InfantId;
            request.LevelId = level + string.Empty;
            request.CourseType = type;
            request.ARFilter = arFilter;

            Dictionary<int, CourseInfo> loaded = null;
            // loaded stays null unless the callback sees a success code, and the code after this
            // yield uses that to tell success from failure.
            yield return HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_SearchCourseCardList, request, N =>
            {
                if (N["ReturnCode"].AsInt != (int)EM_ReturnCode.HTTPApiCode_Success)
                {
                    Debug.Log("课程列表获取失败: " + (string)N["Message"]);
                    return;
                }
                loaded = new Dictionary<int, CourseInfo>();
                JSONNode data = N["Data"];
                for (int i = 0; i < data.Count; i++)
                {
                    CourseInfo course = ReadCourse(data[i]);
                    // Entries whose Id gives the same integer overwrite each other, and the last
                    // one wins.
                    loaded[GameUtility.ToInt(course.Id)] = course;
                }
            }, true, string.Empty, null, apiVersion);

            if (loaded != null)
            {
                courseLists[key] = loaded;
            }
            else if (!courseLists.TryGetValue(key, out loaded))
            {
                loaded = new Dictionary<int, CourseInfo>();
            }
            if (onLoaded != null)
            {
                onLoaded(loaded);
            }
        }

        // 按 CourseInfo 的属性名读取应答里的课程；对象或数组写成 JSON 文本（如 ARShowMode），null 保持默认值
        public static CourseInfo ReadCourse(JSONNode node)
        {
            CourseInfo course = new CourseInfo();
            foreach (PropertyInfo p in typeof(CourseInfo).GetProperties())
            {
                JSONNode value = node[p.Name];
                // Missing fields, fields whose text is "null" and read-only properties are
                // skipped, so these keep their CourseInfo defaults.
                if (value == null || value.Value == "null" || !p.CanWrite)
                {
                    continue;
                }
                if (p.PropertyType == typeof(int))
                {
                    p.SetValue(course, GameUtility.ToInt(value.Value));
                }
                else if (p.PropertyType == typeof(string))
                {
                    // A node with children, an object or an array, is stored as its JSON text; a
                    // plain value is stored as its text. Properties that are neither int nor
                    // string are never set.
                    p.SetValue(course, value.Count > 0 ? value.ToString() : value.Value);
                }
            }
            return course;
        }
        #endregion
    }
}
