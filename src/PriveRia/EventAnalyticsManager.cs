/*
 * Builds one analytics request for each page view or event and sends it as a coroutine on the
 * calling component. Both public methods go through Send, which fills the platform, infant and
 * organ ids from the current config. It packs the label and the sender's class name into a JSON
 * Content string. Only failure is handled, by a log line; no success callback is passed.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace PriveRia
{
    // 行为统计：页面访问和事件以 Api_AddEventAnalytics 发到服务器（失败只记日志）
    public class EventAnalyticsManager
    {
        // 端类型：1 iOS，2 Unity 包，3 安卓
        private const int PlatformUnity = 2;
        private const int PlatformAndroid = 3;
        // 事件类型：1 App 端埋点
        private const int EventTypeApp = 1;

        private static EventAnalyticsManager instance;

        public static EventAnalyticsManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EventAnalyticsManager();
                }
                return instance;
            }
        }

        // 事件；label 为附带信息（多为课程 ID）
        public void TrackEvent(MonoBehaviour sender, string eventId, string label)
        {
            Send(sender, eventId, "事件", label);
        }

        // 页面访问
        public void TrackPage(MonoBehaviour sender, string pageId, string label = "")
        {
            Send(sender, pageId, "页面", label);
        }

        // Content 为 {"Label":附带信息,"Page":发送的窗体}
        private void Send(MonoBehaviour sender, string id, string title, string label)
        {
            ConfigManager.ConfigObj config = ConfigManager.GetInstance().obj;
            Api_AddEventAnalytics request = new Api_AddEventAnalytics();
            // Every platform other than Android, the editor included, reports type 2.
            request.PlatformType = Application.platform == RuntimePlatform.Android ? PlatformAndroid : PlatformUnity;
            request.InfantId = GameUtility.ToInt(config.InfantId);
            request.OrganId = GameUtility.ToInt(config.OrganId);
            request.EventType = EventTypeApp;
            request.EventId = id;
            request.EventTitle = title;
            Dictionary<string, string> content = new Dictionary<string, string>();
            // A null label is sent as an empty string; e.g. label "12" from a UIHome window gives
            // Content {"Label":"12","Page":"UIHome"}.
            content["Label"] = label ?? string.Empty;
            content["Page"] = sender.GetType().Name;
            request.Content = JsonMapper.ToJson(content);
            // The token goes along only when a user token is set, and the empty file extension
            // keeps SendMessage on its JSON body path.
            sender.StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_Api_AddEventAnalytics, request, null,
                !string.IsNullOrEmpty(config.UserToken), string.Empty, N => Debug.Log("统计发送失败: " + id)));
        }
    }
}
