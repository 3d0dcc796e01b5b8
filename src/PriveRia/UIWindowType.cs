/*
 * These are the window categories stored in WindowData.windowType.
 */
namespace PriveRia
{
    // 窗体类型：Fixed 窗体常驻，不随其它窗体隐藏
    public enum UIWindowType
    {
        Normal,
        Fixed,
        PopUp
    }
}
