// Stand-in for MobTech ShareSDK for Unity3D: its content types, response states and platforms (the values
// the plugin gives them; only those the app or this stand-in use).
namespace cn.sharesdk.unity3d
{
    public class ContentType
    {
        public const int Webpage = 4;
    }

    public enum ResponseState
    {
        Begin = 0,
        Success = 1,
        Fail = 2,
        Cancel = 3
    }

    public enum PlatformType
    {
        WeChat = 22
    }
}
