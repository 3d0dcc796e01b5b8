namespace PriveRia
{
    // AR 动画数据（MovieData.json 的内容）
    public class GetMovieData
    {
        public static string Jsoncontent = string.Empty;
    }
}
