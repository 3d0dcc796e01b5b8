/*
 * Keeps one draft work in memory, with its chosen recording path beside it, and moves the draft to
 * and from a JSON file through Unity's JsonUtility. The photo, video and recording methods edit
 * only the in-memory draft, so nothing reaches the file until SaveDraft runs. The recording list
 * is read from MicroPhoneManger's folder on each call, with each duration taken from the WAV
 * header.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace PriveRia
{
    // 创客秀草稿：照片、视频、录音、名称描述、课程与主题；草稿存为数据目录的 H5WorkDraft.json
    public class H5WorkManager
    {
        // 最多两张照片
        private const int MaxPhotoCount = 2;

        private static H5WorkManager instance;

        // 草稿选用的录音文件
        private string recordUsePath = string.Empty;

        // 当前草稿
        public AddH5Work h5work { get; set; }

        private static string DraftPath
        {
            get { return Path.Combine(Application.persistentDataPath, "H5WorkDraft.json"); }
        }

        // 有保存的草稿
        public bool isHasDraft
        {
            get { return File.Exists(DraftPath); }
        }

        // createIfMissing 为 false 时只取已有的（没有则为 null）
        public static H5WorkManager GetInstance(bool createIfMissing = true)
        {
            if (instance == null && createIfMissing)
            {
                instance = new H5WorkManager();
            }
            return instance;
        }

        private H5WorkManager()
        {
            // The new draft takes its infant id from the current config, so the config must be
            // loaded before the first GetInstance.
            h5work = NewWork();
        }

        private static AddH5Work NewWork()
        {
            AddH5Work work = new AddH5Work();
            work.InfantId = ConfigManager.GetInstance().obj.InfantId;
            return work;
        }

        #region 草稿
        // 读取保存的草稿（没有时为新草稿），然后回调
        public void LoadDraft(MonoBehaviour owner, Action onLoaded)
        {
            h5work = isHasDraft ? JsonUtility.FromJson<AddH5Work>(File.ReadAllText(DraftPath)) : NewWork();
            // Always overwritten with the current infant id, so a draft saved under another child
            // now belongs to this one.
            h5work.InfantId = ConfigManager.GetInstance().obj.InfantId;
            // Restores the chosen recording. SetRecordUse changes only recordUsePath, while the
            // file stores whatever h5work.RecordInfo holds.
            recordUsePath = h5work.RecordInfo.FilePath;
            if (onLoaded != null)
            {
                // Called at once, before LoadDraft returns.
                onLoaded();
            }
        }

        public void SaveDraft()
        {
            File.WriteAllText(DraftPath, JsonUtility.ToJson(h5work));
        }

        // 删除草稿（录音文件保留）
        public void ClearDraft()
        {
            if (isHasDraft)
            {
                File.Delete(DraftPath);
            }
            h5work = NewWork();
            recordUsePath = string.Empty;
        }
        #endregion

        #region 照片与视频
        public void addPhotoPath(string path)
        {
            // A third photo is refused with a log line; the same path can be added twice.
            if (h5work.ImgURL.Count >= MaxPhotoCount)
            {
                Debug.Log("最多添加" + MaxPhotoCount + "张照片");
                return;
            }
            h5work.ImgURL.Add(path);
        }

        // 缩略图为视频旁同名的 .jpg，没有时用视频本身
        public void addVideoPath(string path)
        {
            // E.g. clip.mp4 looks for clip.jpg in the same folder.
            string thumb = Path.ChangeExtension(path, ".jpg");
            h5work.VideoURL = path;
            h5work.VideoTempThumb = File.Exists(thumb) ? thumb : path;
        }

        public int GetPhotoPathCount()
        {
            return h5work.ImgURL.Count;
        }

        public List<string> GetPhotoPaths()
        {
            // The draft's own list, so edits made through it change the draft directly.
            return h5work.ImgURL;
        }
        #endregion

        #region 录音
        // 数据目录 Record 下的录音，按录制先后
        public List<H5WorkRecord> GetRecordList()
        {
            List<H5WorkRecord> list = new List<H5WorkRecord>();
            string folder = MicroPhoneManger.RecordFolder;
            if (!Directory.Exists(folder))
            {
                return list;
            }
            string[] files = Directory.GetFiles(folder, "*.wav");
            // With yyMMddHHmmss names, ordinal order is also recording order.
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                H5WorkRecord record = new H5WorkRecord();
                record.FileName = Path.GetFileNameWithoutExtension(file);
                record.FilePath = file;
                record.Second = WavSeconds(file);
                // Exact string match against the chosen path, so the same file written another way
                // isn't marked.
                record.IsUse = file == recordUsePath;
                list.Add(record);
            }
            return list;
        }

        public void SetRecordUse(string filePath)
        {
            recordUsePath = filePath;
        }

        // WAV 时长（整秒）：数据字节数 / 每秒字节数（文件由 MicroPhoneManger 写成，头部 44 字节）
        private static int WavSeconds(string file)
        {
            byte[] bytes = File.ReadAllBytes(file);
            if (bytes.Length < 44)
            {
                return 0;
            }
            // Offset 28 is the byte-rate field of the standard 44-byte WAV header. E.g. 16 kHz
            // mono 16-bit gives 32000 bytes per second, so 44 + 80000 bytes gives 2.5 s, rounded
            // down to 2.
            int bytesPerSecond = BitConverter.ToInt32(bytes, 28);
            int dataSize = bytes.Length - 44;
            return bytesPerSecond > 0 ? dataSize / bytesPerSecond : 0;
        }
        #endregion
    }
}
