namespace PriveRia
{
    // 资源路径定义
    public static class UIResourceDefine
    {
        // 窗体与列表项预制体所在的 Resources 目录
        public static string UIPrefabPath = "UIPrefab/";
    }
}
