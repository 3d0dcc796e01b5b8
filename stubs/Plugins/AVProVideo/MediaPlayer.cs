// Stand-in for RenderHeads AVPro Video 1.x: the MediaPlayer script. It opens the video the app names: a web
// URL, or a file (a path or a file:// URL) that must exist; nothing is decoded or shown. Playback runs over
// the player loop's simulated time: once open it is ready to play (ReadyToPlay) on the next frame (a URL once
// it has been fetched; one that cannot be fetched never gets ready), starts (Started) when auto-started or
// told to Play, and at its duration stops and reports FinishedPlaying, or starts over when looping. The
// duration is the one the MP4's 'mvhd' box states; a video without that box plays for a fixed 10 seconds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public enum ErrorCode
    {
        None = 0
    }

    // AVPro's event is a UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>; the app only adds
    // listeners (a method or lambda of that signature), and the player raises them.
    public class MediaPlayerEvent
    {
        public enum EventType
        {
            ReadyToPlay = 1,
            Started = 2,
            FinishedPlaying = 4
        }

        readonly List<Action<MediaPlayer, EventType, ErrorCode>> listeners = new List<Action<MediaPlayer, EventType, ErrorCode>>();

        public void AddListener(Action<MediaPlayer, EventType, ErrorCode> call)
        {
            listeners.Add(call);
        }

        public void Invoke(MediaPlayer mp, EventType et, ErrorCode errorCode)
        {
            foreach (Action<MediaPlayer, EventType, ErrorCode> call in listeners.ToArray())
            {
                call(mp, et, errorCode);
            }
        }
    }

    public interface IMediaControl
    {
        bool IsPlaying();
        bool IsFinished();
        float GetCurrentTimeMs();
        void Rewind();
    }

    public interface IMediaInfo
    {
        float GetDurationMs();
    }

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

        // What a video whose header states no duration plays for.
        const float DefaultDurationMs = 10000f;

        public string m_VideoPath;
        public bool m_AutoStart = true;
        public bool m_Loop;

        // The file or URL now open, null when closed.
        string opened;
        float durationMs;
        float timeMs;
        bool ready;
        bool playing;
        bool started;
        bool finished;
        // The download of a URL being opened.
        WWW download;
        MediaPlayerEvent events;
        Playback playback;

        public MediaPlayerEvent Events
        {
            get { return events ?? (events = new MediaPlayerEvent()); }
        }

        public IMediaControl Control
        {
            get { return playback ?? (playback = new Playback(this)); }
        }

        public IMediaInfo Info
        {
            get { return playback ?? (playback = new Playback(this)); }
        }

        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true)
        {
            m_VideoPath = path;
            CloseVideo();
            string full = FullPath(location, path ?? string.Empty);
            bool web = full.StartsWith("http://") || full.StartsWith("https://");
            if (web || File.Exists(full))
            {
                opened = full;
                download = web ? new WWW(full) : null;
                durationMs = web ? 0f : Mp4DurationMs(File.ReadAllBytes(full));
                m_AutoStart = autoPlay;
                return true;
            }
            Debug.LogError("[AVProVideo] Error: failed to open video '" + path + "'");
            return false;
        }

        public void CloseVideo()
        {
            opened = null;
            download = null;
            durationMs = 0f;
            timeMs = 0f;
            ready = false;
            playing = false;
            started = false;
            finished = false;
        }

        public void Play()
        {
            if (opened == null)
            {
                return;
            }
            if (!ready)
            {
                // Not ready yet: it starts once it is.
                m_AutoStart = true;
                return;
            }
            playing = true;
            finished = false;
            if (!started)
            {
                started = true;
                Events.Invoke(this, MediaPlayerEvent.EventType.Started, ErrorCode.None);
            }
        }

        public void Pause()
        {
            if (!ready)
            {
                m_AutoStart = false;
            }
            playing = false;
        }

        void Update()
        {
            if (opened == null)
            {
                return;
            }
            if (download != null)
            {
                if (!download.isDone)
                {
                    return;
                }
                if (download.error != null)
                {
                    Debug.LogError("[AVProVideo] Error: failed to load video '" + opened + "': " + download.error);
                    CloseVideo();
                    return;
                }
                durationMs = Mp4DurationMs(download.bytes);
                download = null;
            }
            if (!ready)
            {
                ready = true;
                Events.Invoke(this, MediaPlayerEvent.EventType.ReadyToPlay, ErrorCode.None);
                if (m_AutoStart && opened != null)
                {
                    Play();
                }
                return;
            }
            if (!playing)
            {
                return;
            }
            timeMs += Time.deltaTime * 1000f;
            if (timeMs < durationMs)
            {
                return;
            }
            if (m_Loop)
            {
                timeMs = 0f;
                return;
            }
            timeMs = durationMs;
            playing = false;
            finished = true;
            Events.Invoke(this, MediaPlayerEvent.EventType.FinishedPlaying, ErrorCode.None);
        }

        // The platform player behind Control and Info.
        sealed class Playback : IMediaControl, IMediaInfo
        {
            readonly MediaPlayer mp;

            public Playback(MediaPlayer mp)
            {
                this.mp = mp;
            }

            public bool IsPlaying()
            {
                return mp.playing;
            }

            public bool IsFinished()
            {
                return mp.finished;
            }

            public float GetCurrentTimeMs()
            {
                return mp.timeMs;
            }

            public void Rewind()
            {
                mp.timeMs = 0f;
                mp.finished = false;
            }

            public float GetDurationMs()
            {
                return mp.durationMs;
            }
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

        #region MP4 duration
        // The movie header box moov/mvhd holds the time scale (units a second) and the duration in those units.
        static float Mp4DurationMs(byte[] video)
        {
            try
            {
                using (MemoryStream stream = new MemoryStream(video))
                {
                    float ms = FindMvhd(stream, 0, stream.Length);
                    return ms > 0f ? ms : DefaultDurationMs;
                }
            }
            catch (IOException)
            {
                return DefaultDurationMs;
            }
        }

        static float FindMvhd(Stream stream, long start, long end)
        {
            long pos = start;
            while (pos + 8 <= end)
            {
                stream.Position = pos;
                long size = ReadUInt(stream, 4);
                string type = ReadType(stream);
                long header = 8;
                if (size == 1)
                {
                    size = ReadUInt(stream, 8);
                    header = 16;
                }
                else if (size == 0)
                {
                    size = end - pos;
                }
                if (size < header || pos + size > end)
                {
                    return -1f;
                }
                if (type == "moov")
                {
                    return FindMvhd(stream, pos + header, pos + size);
                }
                if (type == "mvhd")
                {
                    int version = stream.ReadByte();
                    stream.Position += 3;
                    stream.Position += version == 1 ? 16 : 8;
                    long timescale = ReadUInt(stream, 4);
                    long duration = ReadUInt(stream, version == 1 ? 8 : 4);
                    return timescale > 0 ? (float)(duration * 1000.0 / timescale) : -1f;
                }
                pos += size;
            }
            return -1f;
        }

        static long ReadUInt(Stream stream, int bytes)
        {
            long value = 0;
            for (int i = 0; i < bytes; i++)
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    throw new IOException("end of file");
                }
                value = (value << 8) | (uint)b;
            }
            return value;
        }

        static string ReadType(Stream stream)
        {
            byte[] type = new byte[4];
            for (int i = 0; i < 4; i++)
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    throw new IOException("end of file");
                }
                type[i] = (byte)b;
            }
            return Encoding.ASCII.GetString(type);
        }
        #endregion
    }
}
