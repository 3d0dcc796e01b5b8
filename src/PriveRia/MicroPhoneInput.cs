using System.IO;
using UnityEngine;

namespace PriveRia
{
    // 旧版录音（UIRecord）：录一段最长 60 秒的声音，存为数据目录下的 123.wav 以便上传
    public class MicroPhoneInput : MonoBehaviour
    {
        private const int MaxSeconds = 60;
        private const int Frequency = 16000;

        private static MicroPhoneInput instance;

        private AudioSource audioSource;
        private AudioClip recordClip;
        private int recordSamples;
        private bool recording;

        public static MicroPhoneInput getInstance()
        {
            if (instance == null)
            {
                instance = new GameObject("MicroPhoneInput").AddComponent<MicroPhoneInput>();
            }
            return instance;
        }

        void Awake()
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }

        // 已录的秒数
        public float time
        {
            get { return (float)(recording ? RecordedSamples() : recordSamples) / Frequency; }
        }

        private int RecordedSamples()
        {
            return Microphone.IsRecording(null) ? Microphone.GetPosition(null) : recordClip.samples;
        }

        public void StartRecord()
        {
            if (Microphone.devices.Length == 0)
            {
                Debug.LogError("没有可用的麦克风");
                return;
            }
            audioSource.Stop();
            recordClip = Microphone.Start(null, false, MaxSeconds, Frequency);
            recordSamples = 0;
            recording = true;
        }

        public void StopRecord()
        {
            if (!recording)
            {
                return;
            }
            recordSamples = RecordedSamples();
            Microphone.End(null);
            recording = false;
        }

        // 结束录音，丢弃录到的声音
        public void EndRecord()
        {
            StopRecord();
            recordClip = null;
            recordSamples = 0;
        }

        // 存为数据目录下的 123.wav
        public void SaveMusic()
        {
            StopRecord();
            float[] data = RecordedData();
            if (data == null)
            {
                return;
            }
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "123.wav"), MicroPhoneManger.EncodeWav(data, Frequency));
        }

        public void PlayRecord()
        {
            float[] data = RecordedData();
            if (data == null)
            {
                return;
            }
            AudioClip clip = AudioClip.Create("Record", data.Length, 1, Frequency, false);
            clip.SetData(data, 0);
            audioSource.clip = clip;
            audioSource.loop = false;
            audioSource.Play();
        }

        public void StopPlayRecord()
        {
            audioSource.Stop();
        }

        private float[] RecordedData()
        {
            if (recordClip == null || recordSamples <= 0)
            {
                return null;
            }
            float[] data = new float[recordSamples];
            recordClip.GetData(data, 0);
            return data;
        }
    }
}
