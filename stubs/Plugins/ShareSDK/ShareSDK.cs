// Stand-in for MobTech ShareSDK for Unity3D: the ShareSDK script. The share sheet is the phone's: showing it
// is recorded as a native call with the content, and the user's answer comes back as the plugin's does, the
// native side calling _Callback on the script's object (the player's `send`) with the share's result as JSON:
// {"reqID":1,"status":1,"platform":22,"res":{...}} (status 1 shared, 2 failed, 3 cancelled).
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public class ShareSDK : MonoBehaviour
    {
        public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);

        public EventHandler authHandler;
        public EventHandler shareHandler;
        public EventHandler showUserHandler;
        public EventHandler getFriendsHandler;
        public EventHandler followFriendHandler;

        int reqID;

        public int ShowPlatformList(PlatformType[] platforms, ShareContent content, int x, int y)
        {
            reqID++;
            string shared = string.Join(", ", content.shareParams.Keys.Cast<string>().OrderBy(k => k).Select(k => k + "=" + content.shareParams[k]));
            string line = "ShareSDK.ShowPlatformList(" + reqID + ": " + shared + ")";
            PlayerLoop.NativeCalls.Add(line);
            Debug.Log("[native] " + line);
            return reqID;
        }

        void _Callback(string data)
        {
            Hashtable answer = MiniJSON.jsonDecode(data) as Hashtable;
            if (answer == null || shareHandler == null)
            {
                return;
            }
            shareHandler(Convert.ToInt32(answer["reqID"]), (ResponseState)Convert.ToInt32(answer["status"]),
                (PlatformType)Convert.ToInt32(answer["platform"]), answer["res"] as Hashtable ?? new Hashtable());
        }
    }
}
