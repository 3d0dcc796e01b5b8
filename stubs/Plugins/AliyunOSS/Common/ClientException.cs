// Stand-in for the Aliyun OSS .NET SDK: Aliyun.OSS.Common.ClientException, a failure on the client side (network, timeout).
using System;

namespace Aliyun.OSS.Common
{
    public class ClientException : Exception
    {
        public ClientException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
