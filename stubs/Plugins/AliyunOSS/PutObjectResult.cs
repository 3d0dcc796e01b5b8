// Stand-in for the Aliyun OSS .NET SDK: Aliyun.OSS.PutObjectResult.
namespace Aliyun.OSS
{
    public class PutObjectResult
    {
        internal PutObjectResult()
        {
        }
    }
}
