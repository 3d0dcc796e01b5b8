/*
 * Shows short text notices, either as native Android toasts or as a prefab-based overlay on other
 * runtime platforms. GetInstance lazily creates one shared instance, and its stored message and
 * callback are used when later calls give none. On Android, SetToast and DisplayUnityToast get the
 * current activity and its application context. They then post ShowToast to the Android UI thread,
 * where a native toast is built from the stored text. Elsewhere, DisplayUnityToast places a Toast
 * prefab under a named parent, sets its text and schedules HideText, which fades the toast and
 * destroys every object tagged Toast.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using PriveRia;

namespace Assets.Scripts.UIModule
{
    /// <summary>
    /// Android原生,Unity自绘Toast类
    /// </summary>
    public class Toast:MonoBehaviour
    {
        /// <summary>
        /// Shared instance created by GetInstance; once set, it is never replaced.
        /// </summary>
        private static Toast _instance;
        /// <summary>
        /// Message read by ShowToast, and the fallback text when DisplayUnityToast gets an empty
        /// message.
        /// </summary>
        private string data;
        private Action callback;

        /// <summary>
        /// Android handles. SetToast fills them only once, while DisplayUnityToast fetches them
        /// again on every Android call. ShowToast needs context to be set before it runs.
        /// </summary>
        AndroidJavaObject currentActivity;
        AndroidJavaClass UnityPlayer;
        AndroidJavaObject context;


        /// <summary>
        /// Toast构造函数
        /// </summary>
        /// <param name="message"></param>
        /// <param name="callback"></param>
        public Toast(string message="", Action callback = null)
        {
            this.data = message;
            this.callback = callback;
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <returns>The instance.</returns>
        public static Toast GetInstance(string message="", Action callback = null)
        {
            if (_instance == null)
            {
                // Only the first call's message and callback are kept; later arguments are ignored
                // once the instance exists.
                _instance = new Toast(message, callback);
            }
            return _instance;
        }

        public void SetToast(string data)
        {
            
            this.data = data;
            if(Application.platform==RuntimePlatform.Android)
            {
                Debug.Log("........................Android set Toast");
                // A null currentActivity marks the first Android call, so the Java lookups run
                // only once here.
                if (currentActivity == null)
                {
                    UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                    context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
                }
                // Android views must be touched on the UI thread, so ShowToast is posted there
                // instead of being called from Unity's thread.
                currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(ShowToast));
            }
            else
            {
                Debug.Log("........................NOT Android set Toast");
                // ShowToast does nothing off Android, so on other platforms this call only stores
                // the text.
                ShowToast();
            }
            
        }

        private void ShowToast()
        {
            if(Application.platform==RuntimePlatform.Android)//如果当前等于Android平台的型号的话
            {
                // Messages under 15 characters get the short duration: "Saved" (5 characters)
                // gives LENGTH_SHORT, and a 20-character text gives LENGTH_LONG. The int value of
                // the constant is read from the Java class.
                string length = data.Length < 15 ? "LENGTH_SHORT" : "LENGTH_LONG";
                AndroidJavaClass toastClass = new AndroidJavaClass("android.widget.Toast");
                // Reads data when the runnable runs, not when it was posted.
                AndroidJavaObject javaString = new AndroidJavaObject("java.lang.String", data);
                AndroidJavaObject toast = toastClass.CallStatic<AndroidJavaObject>("makeText", context, javaString, toastClass.GetStatic<int>(length));
                toast.Call("show");
            }
        }
        /// <summary>
        /// 展示Unity自绘的Toast
        /// </summary>
        /// <param name="timeout"></param>
        /// <param name="message"></param>
        /// <param name="posY"></param>
        public void DisplayUnityToast(string parentObjName, float timeout, string message = "", float posY = -280)
        {
            try
            {
                // In the Windows editor nothing is shown, but the callback below still runs.
                if(Application.platform==RuntimePlatform.WindowsEditor)
                {
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    if (Application.platform == RuntimePlatform.Android)//如果当前等于Android平台的型号的话
                    {
                        UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");//连上Unity中的这个类
                        currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");//拿到Unity中的这个静态对象
                        context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");//拿到的是上下文对象
                        // A non-empty message overwrites the stored text, so it also becomes the
                        // fallback for later calls.
                        data = string.IsNullOrEmpty(message) ? data : message;
                        currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(ShowToast));//Unity支持的Java操作方法
                    }
                }
                else
                {
                    GameObject toast;
                    // Unity names an instantiated prefab "Toast(Clone)", so an existing toast is
                    // reused instead of a second one being created.
                    if (GameObject.Find("Toast(Clone)"))
                    {
                        Debug.Log("Exists toast.................");
                        toast = GameObject.Find("Toast(Clone)");

                    }
                    else
                    {
                        toast = (GameObject)Instantiate(Resources.Load(UIResourceDefine.UIPrefabPath + "Toast"));
                    }
                    GameObject parentObj = GameObject.Find(parentObjName);
                    // Setting transform.parent keeps world scale, which is why the scale is reset
                    // to 1 below. If no object is named parentObjName, this throws; the catch logs
                    // the error and the callback is skipped.
                    toast.transform.parent = parentObj.transform;

                    Text toast_text = GameUtility.FindDeepChild<Text>(toast, "Toast_Text");
                    toast_text.text = string.IsNullOrEmpty(message) ? this.data : message;

                    toast.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
                    Vector3 posLocal = toast.GetComponent<RectTransform>().localPosition;
                    Debug.Log(posLocal.x+" "+posLocal.y+" "+posLocal.z);

                    toast.GetComponent<RectTransform>().localPosition = new Vector3(0, posY, 0);

                    // Invoke is called on the prefab's own Toast component, so HideText runs on
                    // that object after timeout seconds.
                    toast.GetComponent<Toast>().Invoke("HideText",timeout);
                }

                // Runs after any of the three branches unless an exception was thrown first.
                if (callback != null)
                {
                    Debug.Log(DateTime.Now+"TOAST func callback...");
                    callback();
                }
                   
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
            }

        }

        /// <summary>
        /// 隐藏提示内容
        /// </summary>
        public void HideText()
        {
            try
            {
                GameObject toast = GameObject.Find("Toast(Clone)");
                Image img = toast.GetComponent<Image>();
                Text txt = toast.GetComponentInChildren<Text>();
                //DoTween动画
                img.DOColor(new Color(0f,0f,0f,255f),2f).OnComplete(()=> {
                    txt.gameObject.SetActive(false);
                    });
                txt.DOColor(new Color(0f, 0f, 0f, 0f), 1.7f);

            }
            catch(Exception ex)
            {
                Debug.Log(ex.Message);
            }
            finally
            {
                // The finally block runs even when the lookup above fails, destroying every object
                // tagged "Toast". Unity carries out Destroy at the end of the frame.
                Debug.Log("@@@@@@@@@@@关闭@@@@@@@@@@@");
                GameObject[] toasts = GameObject.FindGameObjectsWithTag("Toast");
                if (toasts!=null && toasts.Length > 0)
                {
                    for(int i=0;i<toasts.Length;i++)
                    {
                        Destroy(toasts[i]);
                    }
                }


               

            }
            
        }

    }
}
