/*
 * Serializable theme record with an id and title, both empty by default.
 */
using System;

namespace PriveRia
{
    // 创客秀的创意主题
    [Serializable]
    public class H5WorkCreativeTheme
    {
        public string Id = string.Empty;
        public string Title = string.Empty;
    }
}
