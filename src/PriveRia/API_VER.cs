/*
 * Holds API version strings, here only "1.1".
 */
namespace PriveRia
{
    // 接口版本号
    public static class API_VER
    {
        public static string VER_11 = "1.1";
    }
}
