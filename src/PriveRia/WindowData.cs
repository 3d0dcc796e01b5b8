/*
 * Holds per-window data, which is currently only the type (Normal by default).
 */
namespace PriveRia
{
    // 窗体核心数据
    public class WindowData
    {
        public UIWindowType windowType = UIWindowType.Normal;
    }
}
