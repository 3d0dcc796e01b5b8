/*
 * Serializable course record whose strings default to empty and level count to 0.
 */
using System;

namespace PriveRia
{
    // 创客秀关联的课程
    [Serializable]
    public class H5WorkCourse
    {
        public string Id = string.Empty;
        public string Title = string.Empty;
        public string Thumb = string.Empty;
        public int Levels;
    }
}
