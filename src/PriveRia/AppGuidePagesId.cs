namespace PriveRia
{
    // 有新手指引的页面
    public enum AppGuidePagesId
    {
        // 课程详情（AR 课程）
        CourseDetails,
        // 课程详情（手工课程）
        CourseChildrenDetails,
        // 课程地图
        GameMap
    }
}
