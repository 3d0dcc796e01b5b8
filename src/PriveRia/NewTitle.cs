/*
 * Plain news-title record; its strings default to empty and id to 0.
 */
namespace PriveRia
{
    // 新闻标题
    public class NewTitle
    {
        public int id;
        public string name = string.Empty;
        // 缩略图地址
        public string image = string.Empty;
        public string updateDate = string.Empty;
    }
}
