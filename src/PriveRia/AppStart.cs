/*
 * Creates the GameObjects that other code finds by name, once at startup through Unity's
 * RuntimeInitializeOnLoadMethod. Each component's Awake runs as it is added, so order matters:
 * Plugins is added after UIManager and Canvas already exist.
 */
using UnityEngine;

namespace PriveRia
{
    // 启动：建出场景里按名字查找的物体（手机上它们在场景里）
    public static class AppStart
    {
        [RuntimeInitializeOnLoadMethod]
        private static void CreateScene()
        {
            GameObject manager = new GameObject("UIManager");
            manager.AddComponent<GlbUIControl>();
            manager.AddComponent<GlobalControl>();
            new GameObject("Canvas");
            // Plugins.Awake 读取配置并打开欢迎窗体；安卓原生端按此名字回调
            new GameObject("Plugins").AddComponent<Plugins>();
            new GameObject("JPushBinding").AddComponent<JPushBehaviour>();
            // AR 场景里按名字查找的物体：EasyAR 启动物体、主摄像机和它的现实画面、脱卡后模型的固定位置、渲染摄像机、灯光、AR 语音
            new GameObject("EasyAR_Startup").AddComponent<EasyAR.ARBuilder>();
            // The MainCamera tag lets Camera.main find this camera.
            GameObject mainCamera = new GameObject("Main Camera") { tag = "MainCamera" };
            mainCamera.AddComponent<Camera>();
            // RealityPlane and FixdedPosition are children of the main camera, so they move with
            // it.
            new GameObject("RealityPlane").AddComponent<CreateARTexture>().transform.SetParent(mainCamera.transform);
            new GameObject("FixdedPosition").transform.SetParent(mainCamera.transform);
            new GameObject("RenderCamera").AddComponent<Camera>();
            new GameObject("Directional light").AddComponent<Light>();
            new GameObject("ARVoice").AddComponent<VoiceManager>();
        }
    }
}
