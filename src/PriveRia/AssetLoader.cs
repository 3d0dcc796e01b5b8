/*
 * Loads a texture, an audio clip or text from an HTTP source or a local path through a Unity WWW
 * coroutine and passes the typed result to a callback. It can also keep a copy under the app's
 * persistent data folder. DownloadAsset picks what to load: for HTTP sources it reuses a cached
 * file named by the SHA-1 of the source string while that file is young enough. DownloadEnumerator
 * runs the request and reports the WWW object or an error. DownloadAsset then converts the result
 * by T and, if caching is still on, saves it through CreateFile or CreateTextFile. Callers must
 * run DownloadAsset as a coroutine so that its yields complete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace PriveRia
{
    public static class AssetLoader
    {
        /// <summary>
        /// Produces a result only when T is Texture2D, AudioClip or string; any other T, and empty
        /// text, ends in failAction. localCache works as a flag that is cleared whenever the data
        /// already comes from disk, so nothing is written over its own source. On a request error,
        /// the success callback gets null and does nothing, and the second lambda calls failAction
        /// once.
        /// </summary>
        public static IEnumerator DownloadAsset<T>(string filePath, Action<T> action, Action failAction, bool localCache = false, string localDirectoryName = "", string localFileNamePrefix = "", int localCacheHours = 72)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                if (string.IsNullOrEmpty(localDirectoryName))
                {
                    // With T = Texture2D and no directory given, the cache folder is
                    // "course/Texture2D" under persistentDataPath.
                    localDirectoryName = string.Format("course/{0}", typeof(T).Name);
                }
                string localFilePath = ToLocalFilePath(filePath, localDirectoryName, localFileNamePrefix);
                string loadFilePath = filePath;
                if (filePath.ToLower().StartsWith("http"))
                {
                    // A cached copy is used only if its age is within localCacheHours. With the
                    // default of 72, a file written 80 hours ago is fetched again and then
                    // overwritten.
                    if (File.Exists(localFilePath) && !CheckCacheFileExpired(localFilePath, localCacheHours))
                    {
                        loadFilePath = localFilePath;
                        localCache = false;
                    }
                }
                else
                {
                    if (filePath.ToLower().StartsWith("file:///"))
                    {
                        filePath = filePath.Substring(7);
                    }
                    if (File.Exists(filePath))
                    {
                        // The source is already a local file, so no extra copy is made.
                        localCache = false;
                    }
                }
                object assetObject = null;
                string assetText = null;
                // Waits for the whole request; both callbacks run inside DownloadEnumerator before
                // this yield finishes.
                yield return DownloadEnumerator(loadFilePath, (www) =>
                {
                    if (www != null)
                    {
                        if (typeof(T) == typeof(UnityEngine.Texture2D))
                        {
                            var texture = www.texture;
                            if (texture != null)
                            {
                                // The texture is compressed in memory and uploaded with Apply.
                                // Only the raw downloaded bytes are cached, not this compressed
                                // form.
                                texture.Compress(true);
                                texture.Apply();
                            }
                            assetObject = texture;
                        }
                        else if (typeof(T) == typeof(UnityEngine.AudioClip))
                        {
                            assetObject = www.GetAudioClip();
                        }
                        else if (typeof(T) == typeof(string))
                        {
                            assetText = www.text;
                        }
                        // Object results are checked first; the text branch needs a non-empty
                        // string, so an empty body counts as failure.
                        if (assetObject != null)
                        {
                            if (localCache)
                            {
                                byte[] info = www.bytes;
                                int bytesLength = info.Length;
                                CreateFile(localFilePath, info, bytesLength);
                            }
                            if (action != null)
                            {
                                action((T)assetObject);
                            }
                        }
                        else if (!string.IsNullOrEmpty(assetText))
                        {
                            if (localCache)
                            {
                                CreateTextFile(localFilePath, assetText);
                            }
                            if (action != null)
                            {
                                // The cast goes through object because T is generic; it can only
                                // succeed when T is string.
                                action((T)(object)assetText);
                            }
                        }
                        else if (failAction != null)
                        {
                            failAction();
                        }
                    }
                }, () =>
                {
                    if (failAction != null)
                    {
                        failAction();
                    }
                });
            }
            else
            {
                // Waits one frame before reporting failure for an empty path.
                yield return null;
                if (failAction != null)
                {
                    failAction();
                }
            }
        }

        /// <summary>
        /// On error, passes null to action and then calls failAction. On success, passes the WWW
        /// object while it is still inside the using block, so it is disposed as soon as the
        /// callback returns.
        /// </summary>
        private static IEnumerator DownloadEnumerator(string loadFilePath, Action<WWW> action, Action failAction)
        {
            using (var www = new WWW(ToWWWUrl(loadFilePath)))
            {
                yield return www;
                if (www.error != null)
                {
                    Debug.Log("LoadTexture Error:" + www.url + ";" + www.error);
                    if (action != null)
                        action(null);
                    if (failAction != null)
                    {
                        failAction();
                    }
                }
                else if (www.isDone)
                {
                    if (action != null)
                        action(www);
                }
            }
        }

        /// <summary>
        /// The extension comes from the part before "?", but the hash covers the full string.
        /// "a.png?v=2" therefore yields "{prefix}{40 hex chars}.png", and each distinct query
        /// string gets its own cache file.
        /// </summary>
        public static string ToLocalFilePath(string filePath, string localDirectoryName, string localFileNamePrefix)
        {
            string url = filePath.IndexOf("?") > -1 ? filePath.Substring(0, filePath.IndexOf("?")) : filePath;
            string extension = Path.GetExtension(url);
            string fileName = GetSHA1(filePath);
            string fileDirectory = string.Format("{0}/{1}/", Application.persistentDataPath, localDirectoryName);
            string localFileName = string.Format("{0}{1}{2}", localFileNamePrefix, fileName, extension);
            string localPath = string.Format("{0}{1}", fileDirectory, localFileName);
            return localPath;
        }

        private static string ToWWWUrl(this string path)
        {
            if (path.ToLower().StartsWith("http"))
            {
                return path;
            }
            if (path.ToLower().StartsWith("file:///"))
            {
                return path;
            }
            return "file:///" + path;
        }

        /// <summary>
        /// Returns 40 lowercase hex characters, two for each of the 20 hash bytes.
        /// </summary>
        private static string GetSHA1(string str)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(str);
            HashAlgorithm hash = new SHA1CryptoServiceProvider();
            buffer = hash.ComputeHash(buffer);
            StringBuilder sb = new StringBuilder();
            foreach (byte b in buffer)
            {
                sb.AppendFormat("{0:x2}", b); //每个字节输出成两位十六进制  
            }
            return sb.ToString();
        }

        /// <summary>
        /// Compares whole and fractional hours since the last write time; an age exactly equal to
        /// the limit still counts as fresh.
        /// </summary>
        private static bool CheckCacheFileExpired(string filePath, int localCacheHours)
        {
            var lastModifyTimeUtc = File.GetLastWriteTimeUtc(filePath);
            var now = DateTime.UtcNow;
            var lastModifyTimeSpan = now.Subtract(lastModifyTimeUtc).TotalHours;
            return lastModifyTimeSpan > localCacheHours;
        }

        /// <summary>
        /// The directory is everything before the last "/", created if it is missing. Any existing
        /// file is deleted and then recreated, so a shorter download leaves no stale bytes behind.
        /// </summary>
        private static void CreateFile(string localFilePath, byte[] info, int length)
        {
            string dir = localFilePath.Substring(0, localFilePath.LastIndexOf("/"));
            DirectoryInfo dirInfo = new DirectoryInfo(dir);
            if (!dirInfo.Exists)
            {
                dirInfo.Create();
            }
            Stream sw;
            FileInfo t = new FileInfo(localFilePath);
            t.Delete();
            sw = t.Create();
            sw.Write(info, 0, length);
            sw.Close();
            sw.Dispose();
        }

        /// <summary>
        /// Same replace-and-write steps as CreateFile, but writes text through a StreamWriter.
        /// </summary>
        private static void CreateTextFile(string localFilePath, string info)
        {
            string dir = localFilePath.Substring(0, localFilePath.LastIndexOf("/"));
            DirectoryInfo dirInfo = new DirectoryInfo(dir);
            if (!dirInfo.Exists)
            {
                dirInfo.Create();
            }
            StreamWriter sw;
            FileInfo t = new FileInfo(localFilePath);
            t.Delete();
            sw = t.CreateText();
            sw.Write(info);
            sw.Close();
            sw.Dispose();
        }
    }
}
