// Stand-in for EasyAR SDK 2.x: ARBuilder, which builds the AR scene. When first asked for and not in the scene,
// it makes the scene's startup object "EasyAR_Startup" holding it, with the camera child "ARCamera".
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
                    if (startup.GetComponentsInChildren<CameraDeviceBaseBehaviour>(true).Length == 0)
                    {
                        GameObject camera = new GameObject("ARCamera");
                        camera.transform.SetParent(startup.transform);
                        camera.AddComponent<CameraDeviceBaseBehaviour>();
                    }
                }
                return instance;
            }
        }

        // The cameras of the AR scene (the "ARCamera" child first).
        public List<CameraDeviceBaseBehaviour> CameraDeviceBehaviours
        {
            get { return new List<CameraDeviceBaseBehaviour>(GetComponentsInChildren<CameraDeviceBaseBehaviour>(true)); }
        }
    }
}
