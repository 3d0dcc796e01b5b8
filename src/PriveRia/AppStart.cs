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
        }
    }
}
