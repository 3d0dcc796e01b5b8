namespace PriveRia
{
    // 统计页面编号（EventAnalyticsManager.TrackPage）
    public static class AppPageAnalyticsId
    {
        // 每日使用 App（首页、儿童首页）
        public const string DailyUseApp = "DailyUseApp";
        // 发布创客秀页
        public const string PublicShow = "PublicShow";
        // 创客秀录音页
        public const string PublicShow_Recording = "PublicShow_Recording";
    }
}
