// Stand-in for the Aliyun OSS .NET SDK: Aliyun.OSS.Common.ServiceException, an error answered by the service.
using System;

namespace Aliyun.OSS.Common
{
    public class ServiceException : Exception
    {
        public string ErrorCode { get; private set; }
        public string RequestId { get; private set; }
        public string HostId { get; private set; }

        public ServiceException(string errorCode, string message, string requestId, string hostId)
            : base(message)
        {
            ErrorCode = errorCode;
            RequestId = requestId;
            HostId = hostId;
        }
    }
}
