using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EasyAR;
using UnityEngine;

namespace PriveRia
{
    // 通用工具
    public static class GameUtility
    {
        // UI 设计分辨率
        public static float LogicWidth = 1080f;
        public static float LogicHeight = 1920f;

        // 顶部导航栏高度
        private const int NavTopHeight = 150;

        #region 查找子物体
        // 按名字深度查找子物体（含隐藏的）；空白预制体下没有时由 transform.Find 补上
        public static Transform FindDeepChild(GameObject root, string childName)
        {
            // Search looks only below root, never at root itself, and returns the first match in
            // depth-first child order. A name with a slash, such as "A/B", matches nothing there
            // and is resolved only by the transform.Find path lookup.
            Transform found = Search(root.transform, childName);
            return found != null ? found : root.transform.Find(childName);
        }

        public static T FindDeepChild<T>(GameObject root, string childName) where T : Component
        {
            Transform child = FindDeepChild(root, childName);
            // Null both when no child has the name and when that child has no T component.
            return child == null ? null : child.GetComponent<T>();
        }

        private static Transform Search(Transform parent, string childName)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == childName)
                {
                    return child;
                }
                Transform deeper = Search(child, childName);
                if (deeper != null)
                {
                    return deeper;
                }
            }
            return null;
        }

        public static void SetActive(GameObject go, bool active)
        {
            if (go != null)
            {
                go.SetActive(active);
            }
        }
        #endregion

        #region 屏幕
        public static float GetScrollViewHeight()
        {
            // With the zero offset this is 1920 − 150 = 1770 design pixels.
            return LogicHeight - NavTopHeight - GetOffsetHeight();
        }

        // 刘海屏等额外偏移
        public static float GetOffsetHeight()
        {
            return 0f;
        }

        public static int GetNavTopHeight()
        {
            return NavTopHeight;
        }

        // 状态栏与安卓虚拟按键只在安卓上有高度
        public static int GetStatusBarHeight()
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return 0;
            }
            // The current activity's Java class must define the called method (getStatusBarHeight
            // here, getNavigationBarHeight below), and its return value is passed on as is.
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                return jc.GetStatic<AndroidJavaObject>("currentActivity").Call<int>("getStatusBarHeight");
            }
        }

        public static int GetAndroidHeight()
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return 0;
            }
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                return jc.GetStatic<AndroidJavaObject>("currentActivity").Call<int>("getNavigationBarHeight");
            }
        }

        // 媒体音量；非安卓设备按最大音量
        public static float GetAudioVolume()
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return 15f;
            }
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                return jc.GetStatic<AndroidJavaObject>("currentActivity").Call<float>("getMusicVolume");
            }
        }

        // 打开或关闭 AR 摄像头
        public static void OpenARCamera(bool open)
        {
            // Every camera behaviour the EasyAR builder holds is switched, so all AR cameras
            // follow the same flag.
            foreach (CameraDeviceBaseBehaviour camera in ARBuilder.Instance.CameraDeviceBehaviours)
            {
                camera.enabled = open;
            }
        }
        #endregion

        #region 转换
        /// <summary>
        /// Must be started with StartCoroutine; WaitForSeconds uses scaled time, so a time scale of
        /// zero holds the action back.
        /// </summary>
        public static IEnumerator DelayToInvokeDo(Action action, float delaySeconds)
        {
            yield return new WaitForSeconds(delaySeconds);
            action();
        }

        /// <summary>
        /// Extension on object. Numeric values go through Convert.ToInt32, which rounds (3.7 → 4),
        /// and an overflow falls back to defaultValue. Strings and other objects are trimmed and
        /// parsed as invariant integers, so " 42 " → 42 and "4.2" → defaultValue.
        /// </summary>
        public static int ToInt(this object value, int defaultValue = 0)
        {
            if (value == null)
            {
                return defaultValue;
            }
            if (value is IConvertible && !(value is string))
            {
                try
                {
                    return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    return defaultValue;
                }
            }
            int result;
            return int.TryParse(value.ToString().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static double ToDouble(object value)
        {
            double result;
            // Null, and text that doesn't parse as an invariant float such as "1,5", give 0; "1.5"
            // gives 1.5.
            return value != null && double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0d;
        }

        public static DateTime? ToDateOrNull(this string s)
        {
            DateTime result;
            // A null or unparsable string gives null rather than an exception.
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out result) ? result : (DateTime?)null;
        }

        // "刚刚"、"5分钟前"、"3小时前"、"2天前"，更早显示日期
        public static string DateStringFromNow(DateTime time)
        {
            // Measured against local time, so time should be local; a future time gives a negative
            // span and shows "刚刚". E.g. 90 minutes ago: TotalHours 1.5 isn't below 1, but
            // TotalDays is, so it shows "1小时前".
            TimeSpan span = DateTime.Now - time;
            if (span.TotalMinutes < 1)
            {
                return "刚刚";
            }
            if (span.TotalHours < 1)
            {
                return (int)span.TotalMinutes + "分钟前";
            }
            if (span.TotalDays < 1)
            {
                return (int)span.TotalHours + "小时前";
            }
            if (span.TotalDays < 30)
            {
                // The cast truncates, so 47 hours shows "1天前".
                return (int)span.TotalDays + "天前";
            }
            return time.ToString("yyyy-MM-dd");
        }

        // 深拷贝（序列化后再读回）
        public static T DeepCopyByBin<T>(T obj)
        {
            // Uses System.Text.Json defaults: public properties are copied, fields are not, and T
            // needs a constructor the serializer can use.
            return System.Text.Json.JsonSerializer.Deserialize<T>(System.Text.Json.JsonSerializer.Serialize(obj));
        }

        public static string GetOrDefault(Dictionary<string, string> dict, string key)
        {
            string value;
            // A null dictionary and a missing key both give the empty string.
            return dict != null && dict.TryGetValue(key, out value) ? value : string.Empty;
        }

        public static T EnumParse<T>(object value)
        {
            if (value is string)
            {
                // Strings are matched by member name, ignoring case; an unknown name makes
                // Enum.Parse throw.
                return (T)Enum.Parse(typeof(T), (string)value, true);
            }
            // Numbers are cast without checking that the enum defines them.
            return (T)Enum.ToObject(typeof(T), value);
        }

        // 打乱顺序后的副本
        public static List<int> RandomSort(IEnumerable<int> items)
        {
            System.Random random = new System.Random();
            // Each element gets one random sort key, so the input is left untouched and a new
            // shuffled list comes back.
            return items.OrderBy(x => random.Next()).ToList();
        }

        // 阿拉伯数字转中文数字（0-99）："12" -> "十二"
        public static string NumberToChinese(string number)
        {
            const string digits = "零一二三四五六七八九";
            int n;
            // Text that isn't an integer from 0 to 99 comes back unchanged, e.g. "100".
            if (!int.TryParse(number, out n) || n < 0 || n > 99)
            {
                return number;
            }
            if (n < 10)
            {
                return digits[n].ToString();
            }
            // A tens digit of 1 drops the leading numeral: 10 → "十", 35 → "三十五", while 20 → "二十".
            string tens = n / 10 == 1 ? "十" : digits[n / 10] + "十";
            return n % 10 == 0 ? tens : tens + digits[n % 10];
        }

        // Unix 时间戳（秒或毫秒）
        public static long GetTimeStamp(bool milliseconds)
        {
            DateTimeOffset now = DateTimeOffset.UtcNow;
            return milliseconds ? now.ToUnixTimeMilliseconds() : now.ToUnixTimeSeconds();
        }
        #endregion
    }
}
