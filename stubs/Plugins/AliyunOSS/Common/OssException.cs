// Stand-in for the Aliyun OSS .NET SDK: Aliyun.OSS.Common.OssException, an HTTP error status from the object storage.
namespace Aliyun.OSS.Common
{
    public class OssException : ServiceException
    {
        public OssException(string errorCode, string message, string requestId, string hostId)
            : base(errorCode, message, requestId, hostId)
        {
        }
    }
}
