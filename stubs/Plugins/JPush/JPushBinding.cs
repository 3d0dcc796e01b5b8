// Stand-in for the JPush (JiGuang 极光) Unity plugin: the phone's push service. Its answers come back by
// message to the object named at Init, as the native side's UnitySendMessage does; Deliver is a notification
// arriving (the player's `push JSON`).
using System.Text;
using UnityEngine;

namespace JPush
{
    public static class JPushBinding
    {
        const string IdChars = "0123456789abcdef";

        // All three are back to null at each boot (the player loop resets static fields), so each boot gets a new id.
        static string gameObjectName;
        static string registrationId;
        static bool debug;

        public static void SetDebug(bool enable)
        {
            debug = enable;
        }

        // Registers with the push service; the registration id comes back as OnGetRegistrationId(id).
        public static void Init(string gameObject)
        {
            gameObjectName = gameObject;
            if (registrationId == null)
            {
                System.Random random = new System.Random();
                StringBuilder id = new StringBuilder();
                for (int i = 0; i < 19; i++)
                {
                    id.Append(IdChars[random.Next(IdChars.Length)]);
                }
                registrationId = id.ToString();
            }
            Send("OnGetRegistrationId", registrationId);
        }

        public static string GetRegistrationId()
        {
            return gameObjectName == null ? string.Empty : registrationId;
        }

        // A notification arrives and the user opens it. False before Init or when the object is gone.
        public static bool Deliver(string json)
        {
            return Send("OnReceiveNotification", json) && Send("OnOpenNotification", json);
        }

        static bool Send(string method, string arg)
        {
            GameObject go = gameObjectName == null ? null : GameObject.Find(gameObjectName);
            if (go == null)
            {
                return false;
            }
            if (debug)
            {
                Debug.Log("[JPush] " + method + "(" + arg + ")");
            }
            go.SendMessage(method, arg);
            return true;
        }
    }
}
