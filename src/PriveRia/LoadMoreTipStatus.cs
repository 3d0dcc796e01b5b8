namespace PriveRia
{
    // 列表上拉加载更多的提示状态
    public enum LoadMoreTipStatus
    {
        // 没有提示
        None,
        // 已拉过底部，松手加载
        WaitRelease,
        // 正在加载
        WaitLoad
    }
}
