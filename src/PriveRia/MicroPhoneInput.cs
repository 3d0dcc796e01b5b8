/*
 * Wraps the shared MicroPhoneManger in a component so recording UI can start, stop, play and save
 * a recording; every call goes to the manager fetched afresh.
 */
using System.IO;
using UnityEngine;

namespace PriveRia
{
    // 旧版录音（UIRecord）：用 MicroPhoneManger 的麦克风录音，录好的声音存为数据目录下的 123.wav 以便上传
    public class MicroPhoneInput : MonoBehaviour
    {
        private static MicroPhoneInput instance;

        public static MicroPhoneInput getInstance()
        {
            if (instance == null)
            {
                // The object isn't kept across scene loads here; once it is destroyed, Unity's
                // null check turns true and the next call creates a new one.
                instance = new GameObject("MicroPhoneInput").AddComponent<MicroPhoneInput>();
            }
            return instance;
        }

        private static MicroPhoneManger Recorder
        {
            get { return MicroPhoneManger.getInstance(); }
        }

        // 已录的秒数
        public float time
        {
            get { return Recorder.time; }
        }

        public void StartRecord()
        {
            Recorder.StartRecord();
        }

        public void StopRecord()
        {
            Recorder.StopRecord();
        }

        // 结束录音，丢弃录到的声音
        public void EndRecord()
        {
            Recorder.EndRecord();
        }

        // 存为数据目录下的 123.wav
        public void SaveMusic()
        {
            // Recording stops before the write, and the fixed file name means each save replaces
            // the previous one.
            Recorder.StopRecord();
            Recorder.WriteRecord(Path.Combine(Application.persistentDataPath, "123.wav"));
        }

        public void PlayRecord()
        {
            Recorder.PlayRecord();
        }

        public void StopPlayRecord()
        {
            Recorder.StopPlayRecord();
        }
    }
}
