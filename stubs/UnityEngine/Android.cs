// Stand-in for the Unity engine: the bridge to the phone's Java side (AndroidJavaObject, AndroidJavaClass,
// AndroidJavaProxy, AndroidJavaRunnable). There is no Java side on this desktop player: each call and
// construction is recorded as one line in PlayerLoop.NativeCalls and the log, and answers a default.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        // How the object shows in the record: its class name, or the member it was fetched by.
        internal string receiver;

        public AndroidJavaObject(string className, params object[] args)
        {
            receiver = className;
            NativeSide.Record("new " + className, args);
        }

        internal AndroidJavaObject()
        {
        }

        internal static AndroidJavaObject Named(string receiver)
        {
            AndroidJavaObject o = new AndroidJavaObject();
            o.receiver = receiver;
            return o;
        }

        // runOnUiThread and the like: the runnable runs at once.
        public void Call(string methodName, params object[] args)
        {
            NativeSide.Record(receiver + "." + methodName, args);
            if (args != null)
            {
                foreach (object a in args)
                {
                    if (a is AndroidJavaRunnable run)
                    {
                        PlayerLoop.Guard(() => run());
                    }
                }
            }
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            NativeSide.Record(receiver + "." + methodName, args);
            return Default<ReturnType>(methodName);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            NativeSide.Record(receiver + "." + methodName, args);
            return Default<ReturnType>(methodName);
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            return Default<FieldType>(fieldName);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return Default<FieldType>(fieldName);
        }

        // A Java object answer is an object named after the member (never null, so chained calls work).
        static T Default<T>(string member)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)Named(member);
            }
            return default(T);
        }

        public void Dispose()
        {
        }

        public override string ToString()
        {
            return receiver;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            receiver = className;
        }
    }

    // A C# object standing for a Java interface; the Java side, not here, would call its methods.
    public class AndroidJavaProxy
    {
        internal readonly string javaInterfaceName;

        public AndroidJavaProxy(string javaInterface)
        {
            javaInterfaceName = javaInterface;
        }
    }

    internal static class NativeSide
    {
        internal static void Record(string call, object[] args)
        {
            List<string> shown = new List<string>();
            if (args != null)
            {
                foreach (object a in args)
                {
                    shown.Add(Show(a));
                }
            }
            Record(call + "(" + string.Join(", ", shown) + ")");
        }

        internal static void Record(string line)
        {
            PlayerLoop.NativeCalls.Add(line);
            Debug.Log("[native] " + line);
        }

        internal static string Show(object a)
        {
            if (a == null)
            {
                return "null";
            }
            if (a is string s)
            {
                return "\"" + s + "\"";
            }
            if (a is bool b)
            {
                return b ? "true" : "false";
            }
            if (a is AndroidJavaRunnable)
            {
                return "runnable";
            }
            if (a is AndroidJavaProxy proxy)
            {
                return proxy.javaInterfaceName;
            }
            if (a is IFormattable f)
            {
                return f.ToString(null, CultureInfo.InvariantCulture);
            }
            return a.ToString();
        }
    }
}
