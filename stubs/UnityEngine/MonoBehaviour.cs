// Stand-in for the Unity engine: MonoBehaviour, the base of the app's scripts.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Where the script is in its life: Awake called, OnEnable called (and not undone), Start called.
        internal bool awoken;
        internal bool enabledState;
        internal bool started;
        // Children made for empty inspector fields; one the script's Awake points elsewhere was not the prefab's.
        internal readonly List<KeyValuePair<FieldInfo, object>> madeForFields = new List<KeyValuePair<FieldInfo, object>>();

        public MonoBehaviour()
        {
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return PlayerLoop.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = PlayerLoop.CallMessage(this, methodName, value, value != null) as IEnumerator;
            return routine == null ? null : StartCoroutine(routine);
        }

        public void StopAllCoroutines()
        {
            PlayerLoop.StopCoroutines(this);
        }

        public void Invoke(string methodName, float time)
        {
            PlayerLoop.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            PlayerLoop.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            PlayerLoop.CancelInvokes(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            PlayerLoop.CancelInvokes(this, methodName);
        }
    }
}
