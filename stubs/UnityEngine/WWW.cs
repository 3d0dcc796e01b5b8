// Stand-in for the Unity engine: WWW (real HTTP GET/POST for http(s) URLs, file reads for file:// URLs and
// absolute paths) and WWWForm, the fields and files a WWW posts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        static HttpClient client;

        // A new phone network at each boot: the setting PRIVERIA_PROXY, when set, is the proxy for hosts
        // outside this machine (the web sites the code names), so that they are answered here.
        internal static void Reset()
        {
            string proxy = Environment.GetEnvironmentVariable("PRIVERIA_PROXY");
            HttpClientHandler handler = new HttpClientHandler();
            if (!string.IsNullOrEmpty(proxy))
            {
                handler.Proxy = new WebProxy(proxy, true);
            }
            client = new HttpClient(handler);
        }

        // What came back: the body, or an error (null on success).
        sealed class Result
        {
            public byte[] bytes = new byte[0];
            public string error;
        }

        readonly string requestUrl;
        readonly int madeFrame = PlayerLoop.FrameCount;
        readonly Task<Result> task;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();

        public WWW(string url)
            : this(null, url, null)
        {
        }

        // A POST of raw bytes; a Content-Type header goes onto the content (form-urlencoded if none, as in Unity).
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
            : this(postData == null ? null : RawContent(postData), url, headers)
        {
        }

        public WWW(string url, WWWForm form)
            : this(form.Content(), url, null)
        {
        }

        WWW(HttpContent content, string url, Dictionary<string, string> headers)
        {
            requestUrl = url;
            string scheme = Scheme(url);
            if (scheme != "http" && scheme != "https")
            {
                task = Task.FromResult(ReadFile(url, scheme));
                return;
            }
            HttpRequestMessage request;
            try
            {
                request = new HttpRequestMessage(content == null ? HttpMethod.Get : HttpMethod.Post, url);
            }
            catch (Exception e)
            {
                task = Task.FromResult(new Result { error = e.Message });
                return;
            }
            request.Content = content;
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> h in headers)
                {
                    AddHeader(request, h.Key, h.Value);
                }
            }
            task = Send(request, cancel.Token);
            PlayerLoop.TrackRequest(task);
        }

        static HttpContent RawContent(byte[] postData)
        {
            ByteArrayContent content = new ByteArrayContent(postData);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            return content;
        }

        static void AddHeader(HttpRequestMessage request, string key, string value)
        {
            if (key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase) && request.Content != null)
            {
                request.Content.Headers.Remove(key);
                request.Content.Headers.TryAddWithoutValidation(key, value);
            }
            else
            {
                request.Headers.TryAddWithoutValidation(key, value);
            }
        }

        static async Task<Result> Send(HttpRequestMessage request, CancellationToken token)
        {
            Result r = new Result();
            try
            {
                using (HttpResponseMessage response = await client.SendAsync(request, token).ConfigureAwait(false))
                {
                    r.bytes = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    int status = (int)response.StatusCode;
                    if (status >= 400)
                    {
                        r.error = status + " " + (response.ReasonPhrase ?? response.StatusCode.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                r.error = e.Message;
            }
            finally
            {
                request.Dispose();
            }
            return r;
        }

        static string Scheme(string url)
        {
            if (url == null)
            {
                return "";
            }
            int colon = url.IndexOf(':');
            if (colon > 1 && url.IndexOf('/') > colon)
            {
                return url.Substring(0, colon).ToLowerInvariant();
            }
            return "";
        }

        // file:///abs/path (also file:////abs, file:///C:/x, url-escaped) or a plain absolute path.
        static Result ReadFile(string url, string scheme)
        {
            Result r = new Result();
            string path = null;
            if (scheme == "file")
            {
                path = url.Substring("file://".Length).Replace('\\', '/');
                while (path.StartsWith("//"))
                {
                    path = path.Substring(1);
                }
                if (path.Length > 2 && path[0] == '/' && path[2] == ':' && char.IsLetter(path[1]))
                {
                    path = path.Substring(1);
                }
                if (!File.Exists(path))
                {
                    path = Uri.UnescapeDataString(path);
                }
            }
            else if (scheme == "" && url != null && Path.IsPathRooted(url))
            {
                path = url;
            }
            else
            {
                r.error = "Unsupported URL: " + url;
                return r;
            }
            try
            {
                r.bytes = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                r.error = File.Exists(path) ? e.Message : "Couldn't open file " + path;
            }
            return r;
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public string url
        {
            get { return requestUrl; }
        }

        // As in Unity, a request is never done in the frame that made it.
        public bool isDone
        {
            get { return task.IsCompleted && PlayerLoop.FrameCount > madeFrame; }
        }

        /// <summary>
        /// Only 0 or 1 here; Unity's WWW also reports partial download progress in between.
        /// </summary>
        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }

        public string error
        {
            get { return isDone ? task.Result.error : null; }
        }

        public byte[] bytes
        {
            get { return isDone ? task.Result.bytes : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public Texture2D texture
        {
            get { return isDone && error == null ? new Texture2D(FileName(true), bytes) : null; }
        }

        // As in Unity, data that is not an asset bundle (whose file starts UnityFS, UnityWeb or UnityRaw) gives none.
        public AssetBundle assetBundle
        {
            get { return isDone && error == null && IsBundle(bytes) ? new AssetBundle(FileName(false), bytes) : null; }
        }

        static bool IsBundle(byte[] b)
        {
            string head = Encoding.ASCII.GetString(b, 0, Math.Min(8, b.Length));
            return head.StartsWith("UnityFS") || head.StartsWith("UnityWeb") || head.StartsWith("UnityRaw");
        }

        public AudioClip GetAudioClip()
        {
            return isDone && error == null ? new AudioClip(FileName(false), bytes) : null;
        }

        // The URL's last path part (query and fragment left out), with or without its extension.
        string FileName(bool withExtension)
        {
            string path = requestUrl ?? "";
            int cut = path.IndexOfAny(new[] { '?', '#' });
            if (cut >= 0)
            {
                path = path.Substring(0, cut);
            }
            string last = path.Substring(Math.Max(path.LastIndexOf('/'), path.LastIndexOf('\\')) + 1);
            last = Uri.UnescapeDataString(last);
            return withExtension ? last : Path.GetFileNameWithoutExtension(last);
        }

        // Stops a request still on the wire.
        public void Dispose()
        {
            if (!task.IsCompleted)
            {
                cancel.Cancel();
            }
        }

        // As Unity does: UTF-8 bytes, space as '+', the URL's reserved characters and non-ASCII as %xx (lower case).
        public static string EscapeURL(string s)
        {
            if (s == null)
            {
                return null;
            }
            const string forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
            StringBuilder sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                if (b == ' ')
                {
                    sb.Append('+');
                }
                else if (b < 32 || b > 126 || forbidden.IndexOf((char)b) >= 0)
                {
                    sb.Append('%').Append(b.ToString("x2"));
                }
                else
                {
                    sb.Append((char)b);
                }
            }
            return sb.ToString();
        }
    }

    // Fields and files to post, sent as multipart/form-data.
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<FilePart> files = new List<FilePart>();

        sealed class FilePart
        {
            public string field;
            public byte[] contents;
            public string fileName;
            public string mimeType;
        }

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            files.Add(new FilePart { field = fieldName, contents = contents ?? new byte[0], fileName = fileName, mimeType = mimeType });
        }

        /// <summary>
        /// Always multipart/form-data, even for fields alone; Unity's WWWForm posts fields alone as
        /// application/x-www-form-urlencoded and uses multipart only once binary data is added.
        /// </summary>
        internal HttpContent Content()
        {
            MultipartFormDataContent content = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> f in fields)
            {
                content.Add(new StringContent(f.Value, Encoding.UTF8), f.Key);
            }
            foreach (FilePart f in files)
            {
                ByteArrayContent part = new ByteArrayContent(f.contents);
                part.Headers.ContentType = new MediaTypeHeaderValue(f.mimeType ?? "application/octet-stream");
                content.Add(part, f.field, f.fileName ?? "file.dat");
            }
            return content;
        }
    }
}
