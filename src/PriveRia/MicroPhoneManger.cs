/*
 * A lazily created singleton that owns one persistent AudioSource and uses the default microphone.
 * StartRecord opens a non-looping 60 s clip at 16 kHz, and StopRecord stores how many samples were
 * captured. The save and play methods copy only those samples, so calls must go start, stop, then
 * save or play. WAV files are written and read with EncodeWav and DecodeWav. Playback sets a
 * playing flag that, together with AudioSource.isPlaying, tells a pause apart from a stop.
 */
using System;
using System.IO;
using UnityEngine;

namespace PriveRia
{
    // 麦克风录音与录音播放：创客秀录音存到数据目录的 Record 下，H5 游戏录音存到 H5GameRecord 下，都是 16 位单声道 WAV
    public class MicroPhoneManger
    {
        // 最长录音秒数与采样率
        private const int MaxSeconds = 60;
        private const int Frequency = 16000;

        private static MicroPhoneManger instance;

        private readonly AudioSource audioSource;
        // 正在录或刚录完的声音，及录到的采样数
        private AudioClip recordClip;
        private int recordSamples;
        private bool recording;
        private bool playing;

        public static string RecordFolder
        {
            get { return Path.Combine(Application.persistentDataPath, "Record"); }
        }

        public static string H5GameFolder
        {
            get { return Path.Combine(Application.persistentDataPath, "H5GameRecord"); }
        }

        public static MicroPhoneManger getInstance()
        {
            if (instance == null)
            {
                instance = new MicroPhoneManger();
            }
            return instance;
        }

        private MicroPhoneManger()
        {
            audioSource = new GameObject("MicroPhoneManger").AddComponent<AudioSource>();
            UnityEngine.Object.DontDestroyOnLoad(audioSource.gameObject);
        }

        #region 状态
        // 已录的秒数
        public int time
        {
            // While recording, the count comes live from the microphone; after stopping, the
            // stored count is used. For example, 40000 samples / 16000 = 2 s, because integer
            // division drops the fraction.
            get { return (recording ? RecordedSamples() : recordSamples) / Frequency; }
        }

        // 当前输入音量（0~100，最近 128 个采样的峰值）
        public float Volume
        {
            get
            {
                if (!recording || recordClip == null)
                {
                    return 0f;
                }
                int position = RecordedSamples();
                // For example, at position 50 only 50 samples are read from offset 0. From
                // position 128 on, the last 128 samples before the write position are read.
                int count = Math.Min(128, position);
                if (count <= 0)
                {
                    return 0f;
                }
                float[] data = new float[count];
                recordClip.GetData(data, position - count);
                float peak = 0f;
                foreach (float sample in data)
                {
                    peak = Math.Max(peak, Math.Abs(sample));
                }
                // For example, a peak of 0.37 gives 37.
                return peak * 100f;
            }
        }

        // 是否正在播放（暂停或播完即为 false）
        public bool isPlay
        {
            // AudioSource.isPlaying is false while paused, so this reads false on a pause even
            // though playing stays true.
            get { return playing && audioSource.isPlaying; }
            set { playing = value; }
        }

        // 麦克风录满最长时长会自己停下，此时录到的是整段
        private int RecordedSamples()
        {
            // Null selects the default device. After a 60 s non-looping recording fills up,
            // IsRecording is false and the whole clip length, 60 × 16000 = 960000 samples, counts.
            return Microphone.IsRecording(null) ? Microphone.GetPosition(null) : recordClip.samples;
        }
        #endregion

        #region 录音
        public void StartRecord()
        {
            if (Microphone.devices.Length == 0)
            {
                Debug.LogError("没有可用的麦克风");
                return;
            }
            // Any playback of an earlier recording is stopped before the new clip replaces
            // recordClip.
            StopPlayRecord();
            recordClip = Microphone.Start(null, false, MaxSeconds, Frequency);
            recordSamples = 0;
            recording = true;
        }

        // 停止录音，保留录到的声音
        public void StopRecord()
        {
            if (!recording)
            {
                return;
            }
            // The position has to be read before Microphone.End, because after that IsRecording is
            // false and RecordedSamples would return the full clip length.
            recordSamples = RecordedSamples();
            Microphone.End(null);
            recording = false;
        }

        // 结束录音，丢弃录到的声音
        public void EndRecord()
        {
            StopRecord();
            // Dropping the clip makes RecordedData return null, so later saves write nothing and
            // later plays do nothing.
            recordClip = null;
            recordSamples = 0;
        }

        // 存为 Record/<fileName>.wav
        public void SaveMusic(string fileName)
        {
            WriteRecord(Path.Combine(RecordFolder, fileName + ".wav"));
        }

        // 存为 H5GameRecord/<fileName>.wav，返回文件路径；没有录到声音时返回空串
        public string SaveByH5Game(string fileName)
        {
            string path = Path.Combine(H5GameFolder, fileName + ".wav");
            return WriteRecord(path) ? path : string.Empty;
        }

        internal bool WriteRecord(string path)
        {
            float[] data = RecordedData();
            if (data == null)
            {
                return false;
            }
            // This creates the Record or H5GameRecord folder the first time it is used.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, EncodeWav(data, Frequency));
            return true;
        }

        private float[] RecordedData()
        {
            if (recordClip == null || recordSamples <= 0)
            {
                return null;
            }
            float[] data = new float[recordSamples];
            // Only the first recordSamples samples are copied, so the unrecorded tail of the 60 s
            // clip is neither saved nor played.
            recordClip.GetData(data, 0);
            return data;
        }
        #endregion

        #region 播放
        // 播放刚录的声音
        public void PlayRecord()
        {
            float[] data = RecordedData();
            if (data == null)
            {
                return;
            }
            // The new clip has exactly the recorded length, so playback ends where recording
            // stopped instead of running into silence.
            AudioClip clip = AudioClip.Create("Record", data.Length, 1, Frequency, false);
            clip.SetData(data, 0);
            Play(clip, false);
        }

        // 播放 WAV 文件；正在播放别的录音时返回 false（调用方先停止再播）
        public bool PlayWavFile(string path, bool loop = false)
        {
            if (isPlay)
            {
                return false;
            }
            if (!File.Exists(path))
            {
                Debug.LogError("录音文件不存在: " + path);
                return true;
            }
            Play(DecodeWav(Path.GetFileNameWithoutExtension(path), File.ReadAllBytes(path)), loop);
            return true;
        }

        public void PauseOrContinuePlayRecord()
        {
            // While paused, isPlaying is false but playing stays true, so the next call unpauses.
            // After StopPlayRecord, playing is false and this call does nothing.
            if (audioSource.isPlaying)
            {
                audioSource.Pause();
            }
            else if (playing)
            {
                audioSource.UnPause();
            }
        }

        public void StopPlayRecord()
        {
            audioSource.Stop();
            playing = false;
        }

        private void Play(AudioClip clip, bool loop)
        {
            audioSource.Stop();
            audioSource.clip = clip;
            audioSource.loop = loop;
            audioSource.Play();
            playing = true;
        }
        #endregion

        #region WAV
        // 16 位 PCM 单声道 WAV
        internal static byte[] EncodeWav(float[] samples, int frequency)
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                // Each mono sample takes two bytes. The RIFF size is 36 + dataSize, where the 36
                // covers "WAVE", the 24-byte fmt chunk and the data chunk header. For example,
                // 16000 samples give dataSize 32000 and a RIFF size of 32036.
                int dataSize = samples.Length * 2;
                writer.Write(new[] { (byte)'R', (byte)'I', (byte)'F', (byte)'F' });
                writer.Write(36 + dataSize);
                writer.Write(new[] { (byte)'W', (byte)'A', (byte)'V', (byte)'E', (byte)'f', (byte)'m', (byte)'t', (byte)' ' });
                writer.Write(16);
                writer.Write((short)1);             // PCM
                writer.Write((short)1);             // 声道数
                writer.Write(frequency);
                writer.Write(frequency * 2);        // 每秒字节数
                writer.Write((short)2);             // 每帧字节数
                writer.Write((short)16);            // 位深
                writer.Write(new[] { (byte)'d', (byte)'a', (byte)'t', (byte)'a' });
                writer.Write(dataSize);
                foreach (float sample in samples)
                {
                    // Samples are clamped to -1..1 before scaling, so 1.2 writes 32767 instead of
                    // wrapping around.
                    writer.Write((short)(Math.Max(-1f, Math.Min(1f, sample)) * short.MaxValue));
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        // 读 16 位 PCM WAV；其它位深按静音处理
        internal static AudioClip DecodeWav(string name, byte[] bytes)
        {
            int channels = 1;
            int frequency = Frequency;
            int bits = 16;
            // Chunks start after the 12-byte RIFF header, and each chunk has a 4-byte id followed
            // by a 4-byte size read with BitConverter.
            int at = 12;
            while (at + 8 <= bytes.Length)
            {
                string chunk = System.Text.Encoding.ASCII.GetString(bytes, at, 4);
                int size = BitConverter.ToInt32(bytes, at + 4);
                if (size < 0)
                {
                    break;
                }
                if (chunk == "fmt ")
                {
                    // A chunk's content starts at at + 8, so channels sit at +10, the sample rate
                    // at +12 and the bits per sample at +22.
                    channels = BitConverter.ToInt16(bytes, at + 10);
                    frequency = BitConverter.ToInt32(bytes, at + 12);
                    bits = BitConverter.ToInt16(bytes, at + 22);
                }
                else if (chunk == "data")
                {
                    // The declared size is capped at the bytes actually present. For example,
                    // 16-bit stereo gives frameBytes 4, so 1000 bytes give 250 frames, 500 floats
                    // and a 250-sample clip.
                    size = Math.Min(size, bytes.Length - at - 8);
                    int frameBytes = Math.Max(1, channels * bits / 8);
                    float[] data = new float[size / frameBytes * channels];
                    if (bits == 16)
                    {
                        for (int i = 0; i < data.Length; i++)
                        {
                            data[i] = BitConverter.ToInt16(bytes, at + 8 + i * 2) / (float)short.MaxValue;
                        }
                    }
                    AudioClip clip = AudioClip.Create(name, data.Length / Math.Max(1, channels), Math.Max(1, channels), frequency, false);
                    clip.SetData(data, 0);
                    return clip;
                }
                // Odd chunk sizes are padded to an even length, so a 7-byte chunk moves the
                // position by 8 + 7 + 1 = 16 bytes.
                at += 8 + size + (size & 1);
            }
            // With no data chunk, the result is an empty clip at the last sample rate read, or
            // 16000 if there was none.
            return AudioClip.Create(name, 0, 1, frequency, false);
        }
        #endregion
    }
}
