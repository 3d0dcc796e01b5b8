/*
 * Holds process-wide OSS settings in static fields, which AliyunOssClient reads when it is
 * constructed. SetConfig fetches the settings once. It returns at once if AccessKeyId is already
 * set; otherwise it starts an HTTP coroutine on the given MonoBehaviour. That coroutine's callback
 * decrypts the Data field and parses the result as JSON into the four fields. Because the request
 * is asynchronous, the fields stay empty until the callback runs.
 */
using AesEncryption;
using UnityEngine;
using PriveRia;
using LitJson;
using SimpleJSON;

namespace AliyunOss
{
    public class AliyunOssConfig
    {

        //#UI 2.7 阿里云Oss 图片，视频，音频

        #region  AliyunOssConfig     
        public static string AccessKeyId = string.Empty;
        public static string AccessKeySecret = string.Empty;
        public static string EndPoint = string.Empty;
        public static string BucketName = string.Empty;
        #endregion

        #region Extension
        /// <summary>
        /// Each list is pipe-separated, with leading dots and lowercase entries, and
        /// GenerateResourceFolder matches them exactly.
        /// </summary>
        public static string ImagesExt = ".jpg|.jpeg|.png|.gif|.tif|.tiff|.bmp";
        public static string VideoExt = ".mp4|.flv";
        public static string AudioExt = ".mp3|.wav";       
        public static string DocsExt = ".doc|.docx|.ppt|.pptx|.xls|.xlsx|.txt|.pdf|.swf|.zip|.rar|.7z|.tar";
        #endregion

        public static void SetConfig(MonoBehaviour monoBehaviour)
        {
            if (!string.IsNullOrEmpty(AliyunOssConfig.AccessKeyId))
            {
                return;
            }
            MsgHandler recvConfig = delegate(JSONNode N)
            {
                int returnCode = N["ReturnCode"].AsInt;
                // A non-success return code leaves the fields empty, so a later SetConfig call
                // will request them again.
                if (returnCode == (int)EM_ReturnCode.HTTPApiCode_Success)
                {
                    string base64Str = (string)N["Data"];
                    AesEncryptHelper aesEncryptHelper = new AesEncryptHelper("<AES_KEY_PLACEHOLDER>", true);
                    string jsonStr = aesEncryptHelper.Decrypt(base64Str);
                    JsonData jsonData = JsonMapper.ToObject(jsonStr);

                    AliyunOssConfig.AccessKeyId=jsonData["AccessKeyId"].ToString();
                    AliyunOssConfig.AccessKeySecret=jsonData["AccessKeySecret"].ToString();
                    AliyunOssConfig.EndPoint=jsonData["EndPoint"].ToString();
                    AliyunOssConfig.BucketName=jsonData["BucketName"].ToString();
                }
            };
            monoBehaviour.StartCoroutine(HTTPClient.GetInstance().SendMessage(HTTPApiID.HTTPApiID_GetAliOssConfig, null, recvConfig, false, string.Empty, null, "1.2"));
        }

    }
}
