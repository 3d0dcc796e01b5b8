/*
 * Uploads local files to an Aliyun OSS bucket and returns their public https URL, using
 * credentials that AliyunOssConfig holds in static fields. The constructor checks those settings
 * and registers itself as the shared instance, and Instance() creates that instance on first use.
 * Every upload path first builds an object key with GenerateFileName, which picks a folder through
 * GenerateResourceFolder and names the file with a SHA-1 of its name plus a timestamp. After a
 * successful upload, GenerateFullUrl turns that key into a URL. Upload errors are caught and
 * logged, and the synchronous paths then return an empty string.
 */
using Aliyun.OSS;
using Aliyun.OSS.Common;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UnityEngine;


namespace AliyunOss
{
    public class AliyunOssClient
    {
        /// <summary>
        /// Holds the most recently constructed client, because the constructor overwrites it. A
        /// direct `new AliyunOssClient()` therefore replaces what Instance() returns.
        /// </summary>
        private static AliyunOssClient _Instance = null;
        //多线程计数器
        private readonly AutoResetEvent _event = new AutoResetEvent(false);

        /// <summary>
        /// Throws ArgumentNullException if AccessKeyId, AccessKeySecret or EndPoint is empty, so
        /// AliyunOssConfig.SetConfig must have finished before this runs. BucketName is copied
        /// without any check.
        /// </summary>
        public AliyunOssClient()
        {
            if (string.IsNullOrEmpty(AliyunOssConfig.AccessKeyId))
            {
                throw new ArgumentNullException("the value is null or empty : AccessKeyId");
            }
            if (string.IsNullOrEmpty(AliyunOssConfig.AccessKeySecret))
            {
                throw new ArgumentNullException("the value is null or empty : AccessKeySecret ");
            }
            if (string.IsNullOrEmpty(AliyunOssConfig.EndPoint))
            {
                throw new ArgumentNullException("the value is null or empty : EndPoint");
            }
            _AccessKeyId = AliyunOssConfig.AccessKeyId;
            _AccessKeySecret = AliyunOssConfig.AccessKeySecret;
            _EndPoint = AliyunOssConfig.EndPoint;
            _BucketName = AliyunOssConfig.BucketName;

            // The strings are copied at this point, so later changes to AliyunOssConfig do not
            // affect this OssClient.
            _OssClient = new OssClient(_EndPoint, _AccessKeyId, _AccessKeySecret);
            _Instance = this;
        }
        /// <summary>
        /// Creates the client on the first call and reuses it afterwards. If the configuration is
        /// not loaded yet, that first call throws from the constructor.
        /// </summary>
        public static AliyunOssClient Instance()
        {
            if (_Instance == null)
            {
                _Instance = new AliyunOssClient();
            }
            return _Instance;
        }

        /// <summary>
        /// These are publicly settable. Changing _BucketName or _EndPoint later changes the
        /// generated keys' bucket and URLs, but _OssClient keeps the endpoint it was built with.
        /// </summary>
        public OssClient _OssClient { get; set; }
        public string _AccessKeyId { get; set; }
        public string _AccessKeySecret { get; set; }
        public string _EndPoint { get; set; }
        public string _BucketName { get; set; }

        /// <summary>
        /// GenerateResourceFolder uses these names, via ToString, as folder names in object keys.
        /// Default means the folder is inferred from the file extension.
        /// </summary>
        public enum ResourceExtType
        {
            Default = 0,
            Images = 1,
            Video = 2,
            Audio = 3,
            Document = 4,
            Avatar = 5,
            ShortVideo = 6
        }

        /// <summary>
        /// 同步上传文件 绝对路径filePath
        /// </summary>
        public string PutObjectFromFile(string fileToUpload, ResourceExtType ResourceType = ResourceExtType.Default)
        {
            // Rejects a missing path or a directory. The check runs before the try block, so
            // callers receive this exception instead of an empty string.
            if (!File.Exists(fileToUpload) || Directory.Exists(fileToUpload))
            {
                throw new ArgumentException(string.Format("Invalid file path {0}.", fileToUpload));
            }

            // For "photo.png" with the Default type, the key looks like
            // "Upload/Images/<year>/07/<40 hex chars>.png".
            string key = GenerateFileName(fileToUpload, ResourceType);
            try
            {
                Debug.Log("start upload files");
                // PutObject blocks the calling thread until the upload completes.
                _OssClient.PutObject(_BucketName, key, fileToUpload);
                Debug.Log(string.Format("Put object:{0} succeeded", key));
                return GenerateFullUrl(key);
            }
            catch (OssException ex)
            {
                Debug.Log(string.Format("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId));
            }
            catch (Aliyun.OSS.Common.ClientException ex)
            {
                Debug.Log(string.Format("Failed with error info: {0}", ex.Message));
            }
            catch (Exception ex)
            {
                // Only exceptions outside the OSS and client types also show a message box through
                // the UI manager.
                PriveRia.UIManager.GetInstance().ShowMessageBox("Exception\n" + (ex != null ? ex.Message : string.Empty));
                Debug.Log(string.Format("Failed with error info: {0}", ex.Message));
            }

            // An empty string is the failure signal for callers.
            return string.Empty;
        }

        /// <summary>
        /// 异步上传文件 绝对路径filePath
        /// </summary>
        public void PutObjectFromFileAsync(string fileToUpload, AsyncCallback putObjectCallback, ResourceExtType ResourceType = ResourceExtType.Default)
        {
            if (!File.Exists(fileToUpload) || Directory.Exists(fileToUpload))
            {
                throw new ArgumentException(string.Format("Invalid file path {0}.", fileToUpload));
            }

            string key = GenerateFileName(fileToUpload, ResourceType);
            try
            {
                // The stream must stay open until the upload's callback fires, which is why
                // WaitOne sits inside the using block.
                using (var fs = File.Open(fileToUpload, FileMode.Open))
                {
                    string callbackNotice = "Notice user: put object finish";
                    // The notice text, as a char array, is passed as the async state, so the
                    // callback can read it from ar.AsyncState.
                    _OssClient.BeginPutObject(_BucketName, key, fs, ar =>
                    {
                        try
                        {
                            // Runs the caller's callback on whichever thread BeginPutObject
                            // completes on. The finally block signals the event even if the
                            // callback throws, so WaitOne below is released.
                            putObjectCallback(ar);
                        }
                        finally
                        {
                            _event.Set();
                        }
                    }, callbackNotice.ToCharArray());
                    // Blocks until the callback has run, so this method returns only after the
                    // upload finishes. If BeginPutObject itself throws, this line is skipped and
                    // the exception is logged.
                    _event.WaitOne();
                }
            }
            catch (OssException ex)
            {
                Debug.Log(string.Format("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId));
            }
            catch (Exception ex)
            {
                Debug.Log(string.Format("Failed with error info: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Hands the upload to the current Android activity's UploadVideo method, passing the path
        /// and a key whose folder is inferred from the extension. It returns a URL only when the
        /// Java side reports true.
        /// </summary>
        public string PutObjectFromFileByNative(string fileToUpload)
        {
            if (!File.Exists(fileToUpload) || Directory.Exists(fileToUpload))
            {
                throw new ArgumentException(string.Format("Invalid file path {0}.", fileToUpload));
            }

            string key = GenerateFileName(fileToUpload);
            try
            {
                //创建UnityPlayer对象
                AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                //获取安卓中的Activity
                AndroidJavaObject jo = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                // If there is no current activity, or UploadVideo returns false, control falls
                // through to the empty-string result.
                if (jo != null)
                {
                    bool success = jo.Call<bool>("UploadVideo", fileToUpload, key);
                    if (success)
                    {
                        return GenerateFullUrl(key);
                    }
                }
            }
            catch (OssException ex)
            {
                Debug.Log(string.Format("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId));
            }
            catch (Exception ex)
            {
                Debug.Log(string.Format("Failed with error info: {0}", ex.Message));
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns false both when the object is missing and when the request fails, so callers
        /// cannot tell these cases apart.
        /// </summary>
        public bool IsObjectExist(string objectName)
        {
            var found = false;

            try
            {
                found = _OssClient.DoesObjectExist(_BucketName, objectName);
                Debug.Log("Object exist ? " + found);
            }
            catch (OssException ex)
            {
                Debug.LogFormat("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId);
            }
            catch (Exception ex)
            {
                Debug.LogFormat("Failed with error info: {0}", ex.Message);
            }

            return found;
        }

        /// <summary>
        /// V. 生成文件名
        /// </summary>
        public string GenerateFileName(string filePath, ResourceExtType ResourceType = ResourceExtType.Default)
        {
            // The extension keeps its leading dot and its case. ".PNG" therefore does not match
            // the lowercase lists in AliyunOssConfig and lands in the Default folder.
            string ext = Path.GetExtension(filePath);
            string resFolder = GenerateResourceFolder(ResourceType, ext);
            // The year and month come from local time, and the "00" format gives two-digit months,
            // for example 7 becomes "07".
            string key = string.Format("Upload/{0}/{1}/{2}/", resFolder, DateTime.Now.Year, DateTime.Now.Month.ToString("00").PadLeft(2));
            string fileName = Path.GetFileNameWithoutExtension(filePath);
            // The name without extension is hashed together with the seconds timestamp, and the
            // original extension is kept. Two files with the same name uploaded within the same
            // second yield the same key.
            fileName = GetSHA1(fileName + GetTimeStamp()) + ext;
            key += fileName;
            return key;
        }

        /// <summary>
        /// IV. 生成文件全连接
        /// </summary>
        /// <param name="key"></param>
        public string GenerateFullUrl(string key)
        {
            // The bucket and endpoint are concatenated as they are, so EndPoint must be a bare
            // host name for the URL to be well formed.
            string fullUrl = "https://"+_BucketName+"."+_EndPoint+"/" + key;
            return fullUrl;
        }


        /// <summary>
        /// V. 生成资源文件夹
        /// </summary>
        public string GenerateResourceFolder(ResourceExtType resourceExtType, string ext)
        {
            // With Default, the extension is tested against the lists in this order: Images,
            // Audio, Video, Document. The first match wins and no match gives "Default". Any other
            // type is used directly, for example Avatar gives "Avatar".
            if (resourceExtType == ResourceExtType.Default)
            {
                // Splits the pipe-separated list and does an exact, case-sensitive match, for
                // example ".png" is found in ImagesExt.
                if (AliyunOssConfig.ImagesExt.Split('|').Contains(ext))
                {
                    return ResourceExtType.Images.ToString();

                }
                else if (AliyunOssConfig.AudioExt.Split('|').Contains(ext))
                {
                    return ResourceExtType.Audio.ToString();

                }
                else if (AliyunOssConfig.VideoExt.Split('|').Contains(ext))
                {
                    return ResourceExtType.Video.ToString();
                }
                else if (AliyunOssConfig.DocsExt.Split('|').Contains(ext))
                {
                    return ResourceExtType.Document.ToString();
                }
                else
                {
                    return ResourceExtType.Default.ToString();
                }
            }
            else
            {
                return resourceExtType.ToString();
            }
        }

        /// <summary>
        /// V. 获取SHA1 值
        /// </summary>
        private string GetSHA1(string str)
        {
            // Hashes the UTF-8 bytes. The 20-byte digest becomes 40 lowercase hex characters
            // through the x2 format.
            byte[] dataToHash = System.Text.Encoding.UTF8.GetBytes(str);
            HashAlgorithm algorithm = new SHA1CryptoServiceProvider();
            dataToHash = algorithm.ComputeHash(dataToHash);
            StringBuilder shaResult = new StringBuilder();
            foreach (byte item in dataToHash)
            {
                shaResult.AppendFormat("{0:x2}", item);
            }
            return shaResult.ToString();
        }

        /// <summary>
        /// V. 获取时间戳
        /// </summary>
        private long GetTimeStamp(bool bflag = true)
        {
            // Measures elapsed time since the Unix epoch in UTC. True gives whole seconds and
            // false gives milliseconds, both rounded by Convert.ToInt64. GenerateFileName uses
            // only the default, seconds.
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            long ret;
            if (bflag)
                ret = Convert.ToInt64(ts.TotalSeconds);
            else
                ret = Convert.ToInt64(ts.TotalMilliseconds);

            return ret;
        }
    }
}
