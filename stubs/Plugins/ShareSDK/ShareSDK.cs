// Stand-in for MobTech ShareSDK for Unity3D: the ShareSDK script. The share sheet is the phone's: showing it
// is recorded as a native call, and the result comes back on the next frame, as the plugin's callback does,
// with the user having shared to WeChat.
using System.Collections;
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
            string line = "ShareSDK.ShowPlatformList(" + content.shareParams["title"] + ", " + content.shareParams["url"] + ")";
            PlayerLoop.NativeCalls.Add(line);
            Debug.Log("[native] " + line);
            StartCoroutine(ShareResult(reqID, new Hashtable(content.shareParams)));
            return reqID;
        }

        IEnumerator ShareResult(int id, Hashtable shared)
        {
            yield return null;
            if (shareHandler != null)
            {
                shareHandler(id, ResponseState.Success, PlatformType.WeChat, shared);
            }
        }
    }
}
