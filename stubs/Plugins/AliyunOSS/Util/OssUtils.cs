// Stand-in for the Aliyun OSS .NET SDK: the Aliyun.OSS.Util namespace (imported by the app, nothing in it is called).
namespace Aliyun.OSS.Util
{
    public static class OssUtils
    {
    }
}
