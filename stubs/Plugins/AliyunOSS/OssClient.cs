// Stand-in for the Aliyun OSS .NET SDK: Aliyun.OSS.OssClient, puts and checks objects over plain HTTP
// at endpoint/bucket/key (path style, no request signing).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Aliyun.OSS.Common;

namespace Aliyun.OSS
{
    public class OssClient
    {
        private static readonly HttpClient Http = new HttpClient();

        private readonly string _endpoint;

        // the keys are not used: the object storage stand-in does not check signatures
        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
        {
            if (string.IsNullOrEmpty(endpoint))
            {
                throw new ArgumentException("Endpoint should not be null or empty.", "endpoint");
            }
            string e = endpoint.Trim().TrimEnd('/');
            _endpoint = e.Contains("://") ? e : "http://" + e;
        }

        /// <summary>Uploads a file: PUT endpoint/bucket/key with the file's bytes.</summary>
        public PutObjectResult PutObject(string bucketName, string key, string fileToUpload)
        {
            return Put(bucketName, key, File.ReadAllBytes(fileToUpload));
        }

        /// <summary>
        /// Uploads a stream on a worker task. The stream is read before this returns; the callback gets the
        /// returned IAsyncResult (AsyncState = state) when the upload has finished or failed.
        /// </summary>
        public IAsyncResult BeginPutObject(string bucketName, string key, Stream content, AsyncCallback callback, object state)
        {
            MemoryStream copy = new MemoryStream();
            content.CopyTo(copy);
            byte[] data = copy.ToArray();

            TaskCompletionSource<PutObjectResult> done = new TaskCompletionSource<PutObjectResult>(state);
            Task.Run(() =>
            {
                try
                {
                    done.SetResult(Put(bucketName, key, data));
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
                if (callback != null)
                {
                    callback(done.Task);
                }
            });
            return done.Task;
        }

        /// <summary>HEAD endpoint/bucket/key: true when found, false on 404.</summary>
        public bool DoesObjectExist(string bucketName, string key)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Head, ObjectUri(bucketName, key)))
            using (HttpResponseMessage response = Send(request, true))
            {
                return response.StatusCode != HttpStatusCode.NotFound;
            }
        }

        private PutObjectResult Put(string bucketName, string key, byte[] data)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Put, ObjectUri(bucketName, key)))
            {
                request.Content = new ByteArrayContent(data);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue(ContentType(key));
                using (Send(request, false))
                {
                    // The result is empty, unlike the SDK's PutObjectResult, which carries the
                    // uploaded object's ETag and response metadata.
                    return new PutObjectResult();
                }
            }
        }

        private string ObjectUri(string bucketName, string key)
        {
            string path = string.Join("/", key.Split('/').Select(Uri.EscapeDataString));
            return _endpoint + "/" + Uri.EscapeDataString(bucketName) + "/" + path;
        }

        // network failures become ClientException, error statuses OssException (404 is an answer when allowed)
        private static HttpResponseMessage Send(HttpRequestMessage request, bool notFoundIsAnswer)
        {
            HttpResponseMessage response;
            try
            {
                response = Http.Send(request);
            }
            catch (HttpRequestException ex)
            {
                throw new ClientException(request.Method + " " + request.RequestUri + " failed: " + ex.Message, ex);
            }
            catch (OperationCanceledException ex)
            {
                throw new ClientException(request.Method + " " + request.RequestUri + " timed out", ex);
            }

            if (response.IsSuccessStatusCode || (notFoundIsAnswer && response.StatusCode == HttpStatusCode.NotFound))
            {
                return response;
            }
            using (response)
            {
                string hostId = Header(response, "Host") ?? request.RequestUri.Authority;
                // The error code is the HttpStatusCode name, so a 403 gives "Forbidden" and HostId
                // falls back to the request's host; the SDK takes both from the service's XML
                // error body instead, where a 403 can read "AccessDenied".
                throw new OssException(response.StatusCode.ToString(),
                    string.Format("{0} {1} answered {2} {3}", request.Method, request.RequestUri, (int)response.StatusCode, response.ReasonPhrase),
                    Header(response, "x-oss-request-id"), hostId);
            }
        }

        private static string Header(HttpResponseMessage response, string name)
        {
            IEnumerable<string> values;
            return response.Headers.TryGetValues(name, out values) ? values.FirstOrDefault() : null;
        }

        // Content-Type from the key's extension, as the SDK sets it
        private static string ContentType(string key)
        {
            switch (Path.GetExtension(key).ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".png": return "image/png";
                case ".gif": return "image/gif";
                case ".bmp": return "image/bmp";
                case ".mp4": return "video/mp4";
                case ".flv": return "video/x-flv";
                case ".mp3": return "audio/mpeg";
                case ".wav": return "audio/x-wav";
                case ".txt": return "text/plain";
                case ".pdf": return "application/pdf";
                default: return "application/octet-stream";
            }
        }
    }
}
