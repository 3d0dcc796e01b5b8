// Stand-in for RenderHeads AVPro Video 1.x: the MediaPlayer script. It opens the video the app names: a web
// URL, or a file (a path or a file:// URL) that must exist; nothing is decoded or shown.
using System.IO;
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public class MediaPlayer : MonoBehaviour
    {
        public enum FileLocation
        {
            AbsolutePathOrURL,
            RelativeToProjectFolder,
            RelativeToStreamingAssetsFolder,
            RelativeToDataFolder,
            RelativeToPeristentDataFolder
        }

        public string m_VideoPath;

        // The file or URL now open, null when closed.
        string opened;

        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true)
        {
            m_VideoPath = path;
            CloseVideo();
            string full = FullPath(location, path ?? string.Empty);
            if (full.StartsWith("http://") || full.StartsWith("https://") || File.Exists(full))
            {
                opened = full;
                return true;
            }
            Debug.LogError("[AVProVideo] Error: failed to open video '" + path + "'");
            return false;
        }

        public void CloseVideo()
        {
            opened = null;
        }

        static string FullPath(FileLocation location, string path)
        {
            switch (location)
            {
                case FileLocation.RelativeToProjectFolder:
                    return Path.Combine(Path.GetDirectoryName(Application.dataPath), path);
                case FileLocation.RelativeToStreamingAssetsFolder:
                    return Path.Combine(Application.streamingAssetsPath, path);
                case FileLocation.RelativeToDataFolder:
                    return Path.Combine(Application.dataPath, path);
                case FileLocation.RelativeToPeristentDataFolder:
                    return Path.Combine(Application.persistentDataPath, path);
            }
            if (!path.StartsWith("file://"))
            {
                return path;
            }
            // The app writes "file:///" + an absolute path: keep one leading slash, or none before a drive letter.
            string local = path.Substring("file://".Length).TrimStart('/');
            return local.Length > 1 && local[1] == ':' ? local : "/" + local;
        }
    }
}
