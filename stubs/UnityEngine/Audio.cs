// Stand-in for the Unity engine: the sound card and the microphone as devices over simulated time. An AudioSource
// plays its clip for the clip's length (nothing is heard); the microphone records silence while it runs.
using System;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        bool playing;
        bool paused;
        // Simulated time at which the clip would have started, had it never been paused.
        float startedAt;
        float pausedAt;

        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        float Length
        {
            get { return clip == null ? 0f : clip.length; }
        }

        float Elapsed
        {
            get { return paused ? pausedAt : (float)Math.Round(PlayerLoop.Time - startedAt, 3); }
        }

        // Playing until the clip's length has passed (for ever when looping a clip that has a length).
        public bool isPlaying
        {
            get { return playing && !paused && clip != null && (loop ? Length > 0f : Elapsed < Length); }
        }

        public float time
        {
            get
            {
                if (!playing || Length <= 0f)
                {
                    return 0f;
                }
                return loop ? Elapsed % Length : Math.Min(Elapsed, Length);
            }
        }

        public void Play()
        {
            playing = true;
            paused = false;
            startedAt = PlayerLoop.Time;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }

        public void Pause()
        {
            if (isPlaying)
            {
                pausedAt = Elapsed;
                paused = true;
            }
        }

        public void UnPause()
        {
            if (paused)
            {
                paused = false;
                startedAt = PlayerLoop.Time - pausedAt;
            }
        }
    }

    // One built-in microphone. Its clip has lengthSec × frequency samples of silence; the write position follows
    // simulated time (wrapping when looping, else recording stops at the clip's end).
    public static class Microphone
    {
        static AudioClip recording;
        static bool looping;
        static bool running;
        static float startedAt;

        public static string[] devices
        {
            get { return new[] { "Built-in Microphone" }; }
        }

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            recording = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            looping = loop;
            running = true;
            startedAt = PlayerLoop.Time;
            return recording;
        }

        public static void End(string deviceName)
        {
            running = false;
        }

        // A recording started before the player loop was booted again (its time went back) is over.
        public static bool IsRecording(string deviceName)
        {
            if (!running || PlayerLoop.Time < startedAt)
            {
                return false;
            }
            return looping || Recorded() < recording.samples;
        }

        public static int GetPosition(string deviceName)
        {
            if (!IsRecording(deviceName))
            {
                return 0;
            }
            long position = Recorded();
            return (int)(looping ? position % recording.samples : position);
        }

        // Simulated time adds up frame steps in floats: it is taken to the millisecond.
        static long Recorded()
        {
            return (long)(Math.Round(PlayerLoop.Time - startedAt, 3) * recording.frequency);
        }
    }

    // Reads a sound file's format: WAV from its fmt and data chunks, MP3 (Layer III) roughly from its first frame's
    // bitrate and the file size. Anything else has no length.
    internal static class AudioFormat
    {
        static readonly int[] Mpeg1Rates = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
        static readonly int[] Mpeg2Rates = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 };
        static readonly int[] SampleRates = { 44100, 48000, 32000 };

        internal static void Read(byte[] b, out int samples, out int frequency, out int channels)
        {
            samples = 0;
            frequency = 0;
            channels = 0;
            if (b == null || b.Length < 12)
            {
                return;
            }
            if (Tag(b, 0, "RIFF") && Tag(b, 8, "WAVE"))
            {
                ReadWav(b, out samples, out frequency, out channels);
            }
            else
            {
                ReadMp3(b, out samples, out frequency, out channels);
            }
        }

        static void ReadWav(byte[] b, out int samples, out int frequency, out int channels)
        {
            samples = 0;
            frequency = 0;
            channels = 0;
            int bits = 16;
            int at = 12;
            while (at + 8 <= b.Length)
            {
                long size = Little(b, at + 4, 4);
                if (Tag(b, at, "fmt ") && at + 24 <= b.Length)
                {
                    channels = (int)Little(b, at + 10, 2);
                    frequency = (int)Little(b, at + 12, 4);
                    bits = (int)Little(b, at + 22, 2);
                }
                else if (Tag(b, at, "data"))
                {
                    int frame = Math.Max(1, channels * bits / 8);
                    samples = (int)Math.Min(size, b.Length - at - 8) / frame;
                    return;
                }
                if (at + 8 + size > b.Length)
                {
                    return;
                }
                at += 8 + (int)size + (int)(size & 1);
            }
        }

        static void ReadMp3(byte[] b, out int samples, out int frequency, out int channels)
        {
            samples = 0;
            frequency = 0;
            channels = 0;
            int at = 0;
            if (Tag(b, 0, "ID3") && b.Length > 10)
            {
                at = 10 + ((b[6] & 0x7F) << 21 | (b[7] & 0x7F) << 14 | (b[8] & 0x7F) << 7 | (b[9] & 0x7F));
            }
            for (; at + 4 <= b.Length; at++)
            {
                if (b[at] != 0xFF || (b[at + 1] & 0xE0) != 0xE0)
                {
                    continue;
                }
                int version = (b[at + 1] >> 3) & 3;     // 3: MPEG 1, 2: MPEG 2, 0: MPEG 2.5
                int layer = (b[at + 1] >> 1) & 3;       // 1: Layer III
                int rateIndex = b[at + 2] >> 4;
                int freqIndex = (b[at + 2] >> 2) & 3;
                if (version == 1 || layer != 1 || rateIndex == 0 || rateIndex == 15 || freqIndex == 3)
                {
                    continue;
                }
                int kbps = version == 3 ? Mpeg1Rates[rateIndex] : Mpeg2Rates[rateIndex];
                frequency = SampleRates[freqIndex] >> (version == 3 ? 0 : version == 2 ? 1 : 2);
                channels = (b[at + 3] >> 6) == 3 ? 1 : 2;
                double seconds = (b.Length - at) * 8.0 / (kbps * 1000.0);
                samples = (int)(seconds * frequency);
                return;
            }
        }

        static bool Tag(byte[] b, int at, string tag)
        {
            if (at + tag.Length > b.Length)
            {
                return false;
            }
            for (int i = 0; i < tag.Length; i++)
            {
                if (b[at + i] != tag[i])
                {
                    return false;
                }
            }
            return true;
        }

        static long Little(byte[] b, int at, int count)
        {
            long v = 0;
            for (int i = count - 1; i >= 0; i--)
            {
                v = (v << 8) | b[at + i];
            }
            return v;
        }
    }
}
