// Stand-in for the Aliyun OSS .NET SDK: Aliyun.OSS.PutObjectResult.
namespace Aliyun.OSS
{
    public class PutObjectResult
    {
        // the object's ETag as the storage answered it, without quotes (null if it sent none)
        public string ETag { get; internal set; }

        internal PutObjectResult()
        {
        }
    }
}
