/*
 * Defines analytics event names as string constants, each equal to its own identifier, e.g.
 * PublicShow is "PublicShow".
 */
namespace PriveRia
{
    // 统计事件编号（EventAnalyticsManager.TrackEvent）
    public static class AppEventAnalyticsId
    {
        // 课程详情：下载 AR 资源、展示 AR、打开游戏、播放视频
        public const string Course_Deatil_AR_DownLoad = "Course_Deatil_AR_DownLoad";
        public const string Course_Deatil_AR_Show = "Course_Deatil_AR_Show";
        public const string Course_Deatil_Game_Show = "Course_Deatil_Game_Show";
        public const string Course_Deatil_VideoPlay = "Course_Deatil_VideoPlay";
        /// <summary>
        /// This is kept separate from Course_Deatil_VideoPlay and is used for the explanation
        /// video.
        /// </summary>
        public const string Course_Deatil_Explain_VideoPlay = "Course_Deatil_Explain_VideoPlay";
        // 课程级别视频播放
        public const string Course_Level_VideoPlay = "Course_Level_VideoPlay";
        // 发布创客秀
        public const string PublicShow = "PublicShow";
    }
}
