/*
 * Builds every server address from one root and sends API calls as Unity WWW coroutines, which the
 * caller must start. SendMessage posts the request object as a JSON body or, when a file extension
 * is given, as a form of its public fields; SendMessageByDic posts a prepared field list as a
 * form. Both pass the finished reply to Reply, which parses it with SimpleJSON for onSuccess, or
 * logs a transport error and calls onFail.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using SimpleJSON;
using UnityEngine;

namespace PriveRia
{
    // 接口客户端：把请求对象转成 JSON 发到 <服务器>/api/<接口名>，应答解析后交给回调
    public class HTTPClient
    {
        private static HTTPClient instance;

        // AR 资源版本，替换缩略图地址里的 "v3"
        public static string AR_VERSION = "v3";

        // 服务器根地址（设置 PRIVERIA_SERVER），站点、资源和新闻页都在它下面
        public string Url;
        public string OssUrl;
        public string ArResourcesUrl;
        public string WebSiteUrl;
        // string.Format 参数：{0} 编号，{1} 宝宝 ID，{2} 宝宝姓名
        public string NewUrl;
        public string ArtworkUrl;
        public string appkey = "childmaker-app";

        public static HTTPClient GetInstance()
        {
            if (instance == null)
            {
                instance = new HTTPClient();
            }
            return instance;
        }

        private HTTPClient()
        {
            string server = Environment.GetEnvironmentVariable("PRIVERIA_SERVER");
            // A trailing slash is trimmed and one added, so the variable works with or without it;
            // unset or empty falls back to the local default.
            Url = string.IsNullOrEmpty(server) ? "http://127.0.0.1:5080/" : server.TrimEnd('/') + "/";
            OssUrl = Url + "oss/childmaker/";
            ArResourcesUrl = OssUrl;
            WebSiteUrl = Url + "web/";
            NewUrl = WebSiteUrl + "News/View/{0}?view=inapp&infantId={1}&name={2}";
            ArtworkUrl = WebSiteUrl + "Artwork/View/{0}?view=inapp&infantId={1}&name={2}";
        }

        private string ApiUrl(HTTPApiID apiId)
        {
            // The enum name without its "HTTPApiID_" prefix is the endpoint, e.g.
            // HTTPApiID_Api_AddEventAnalytics → api/Api_AddEventAnalytics, so every id must carry
            // that prefix.
            return Url + "api/" + apiId.ToString().Substring("HTTPApiID_".Length);
        }

        #region 接口
        // withToken: 带上用户令牌；fileExt: 上传文件的扩展名（请求对象里的 byte[] 作为文件以表单上传）
        public IEnumerator SendMessage(HTTPApiID apiId, object request, MsgHandler onSuccess, bool withToken = false, string fileExt = "", MsgHandler onFail = null, string apiVersion = "1.0")
        {
            WWW www;
            if (string.IsNullOrEmpty(fileExt))
            {
                Dictionary<string, string> headers = Headers(withToken, apiVersion);
                headers["Content-Type"] = "application/json; charset=utf-8";
                // A null request is sent as the literal JSON null.
                string json = request == null ? "null" : JsonMapper.ToJson(request);
                www = new WWW(ApiUrl(apiId), Encoding.UTF8.GetBytes(json), headers);
            }
            else
            {
                List<KeyValuePair<string, object>> form = new List<KeyValuePair<string, object>>();
                // Only public fields are read, not properties, and request must not be null on
                // this path.
                foreach (FieldInfo field in request.GetType().GetFields())
                {
                    form.Add(new KeyValuePair<string, object>(field.Name, field.GetValue(request)));
                }
                www = new WWW(ApiUrl(apiId), Form(form, fileExt, withToken, apiVersion));
            }
            yield return www;
            Reply(apiId, www, onSuccess, onFail);
        }

        // 表单上传：byte[] 的值作为文件
        public IEnumerator SendMessageByDic(HTTPApiID apiId, List<KeyValuePair<string, object>> form, MsgHandler onSuccess, bool withToken = false, string fileExt = "", MsgHandler onFail = null, string apiVersion = "1.0")
        {
            WWW www = new WWW(ApiUrl(apiId), Form(form, fileExt, withToken, apiVersion));
            yield return www;
            Reply(apiId, www, onSuccess, onFail);
        }

        private Dictionary<string, string> Headers(bool withToken, string apiVersion)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["ApiVersion"] = apiVersion;
            if (withToken)
            {
                headers["UserToken"] = ConfigManager.GetInstance().obj.UserToken;
            }
            return headers;
        }

        private WWWForm Form(List<KeyValuePair<string, object>> fields, string fileExt, bool withToken, string apiVersion)
        {
            WWWForm form = new WWWForm();
            // On form posts, ApiVersion and UserToken travel as form fields, not as the HTTP
            // headers used on the JSON path.
            foreach (KeyValuePair<string, string> header in Headers(withToken, apiVersion))
            {
                form.AddField(header.Key, header.Value);
            }
            foreach (KeyValuePair<string, object> field in fields)
            {
                byte[] bytes = field.Value as byte[];
                if (bytes != null)
                {
                    // Each byte[] field becomes a file named "file" plus fileExt, e.g. "file.jpg"
                    // for ".jpg"; null values are left out and the rest are sent as their ToString
                    // text.
                    form.AddBinaryData(field.Key, bytes, "file" + fileExt, "application/octet-stream");
                }
                else if (field.Value != null)
                {
                    form.AddField(field.Key, field.Value.ToString());
                }
            }
            return form;
        }

        private void Reply(HTTPApiID apiId, WWW www, MsgHandler onSuccess, MsgHandler onFail)
        {
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError(apiId + " 请求失败: " + www.error);
                if (onFail != null)
                {
                    // onFail gets the body only when it starts like a JSON object, and otherwise
                    // the parse of an empty string.
                    onFail(JSONNode.Parse(www.text.StartsWith("{") ? www.text : string.Empty));
                }
                return;
            }
            // Only transport errors are checked here; any ReturnCode in the body is left to
            // onSuccess.
            JSONNode N = JSONNode.Parse(www.text);
            if (onSuccess != null)
            {
                onSuccess(N);
            }
        }
        #endregion

        #region 图片
        public IEnumerator LoadTexture(string url, TextureHandler onLoaded)
        {
            yield return LoadTextureAction(url, tex => onLoaded(tex));
        }

        public IEnumerator LoadTextureAction(string url, Action<Texture2D> onLoaded)
        {
            WWW www = new WWW(url);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("图片下载失败 " + url + ": " + www.error);
                // On failure onLoaded is never called, so callers get no signal.
                yield break;
            }
            onLoaded(www.texture);
        }
        #endregion

        // 密码等的 SHA1（小写十六进制）
        public static string GetSHA1(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in SHA1.HashData(Encoding.UTF8.GetBytes(s)))
            {
                // Each of the 20 hash bytes becomes two lowercase hex digits, giving 40
                // characters.
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
