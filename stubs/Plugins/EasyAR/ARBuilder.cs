// Stand-in for EasyAR SDK 2.x: ARBuilder, which builds the AR scene. When first asked for and not in the scene,
// it makes the scene's startup object "EasyAR_Startup" holding it, with the camera child "ARCamera" and the QR code
// scanner child "QRCodeScanner" (each made when the startup object lacks it).
using System.Collections.Generic;
using UnityEngine;

namespace EasyAR
{
    public class ARBuilder : MonoBehaviour
    {
        static ARBuilder instance;

        public static ARBuilder Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject startup = GameObject.Find("EasyAR_Startup");
                    if (startup == null)
                    {
                        startup = new GameObject("EasyAR_Startup");
                    }
                    instance = startup.GetComponent<ARBuilder>();
                    if (instance == null)
                    {
                        instance = startup.AddComponent<ARBuilder>();
                    }
                    Part<CameraDeviceBaseBehaviour>(startup, "ARCamera");
                    Part<QRCodeScannerBehaviour>(startup, "QRCodeScanner");
                }
                return instance;
            }
        }

        static void Part<T>(GameObject startup, string name) where T : MonoBehaviour
        {
            if (startup.GetComponentsInChildren<T>(true).Length == 0)
            {
                GameObject part = new GameObject(name);
                part.transform.SetParent(startup.transform);
                part.AddComponent<T>();
            }
        }

        // The cameras of the AR scene (the "ARCamera" child first).
        public List<CameraDeviceBaseBehaviour> CameraDeviceBehaviours
        {
            get { return new List<CameraDeviceBaseBehaviour>(GetComponentsInChildren<CameraDeviceBaseBehaviour>(true)); }
        }
    }
}
