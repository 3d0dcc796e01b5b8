using System;

namespace PriveRia
{
    // 创客秀的一段录音（数据目录里的 WAV 文件）
    [Serializable]
    public class H5WorkRecord
    {
        // 显示的名称（录音时间 yyMMddHHmmss）
        public string FileName = string.Empty;
        public string FilePath = string.Empty;
        // 时长（秒）
        public int Second;
        // 是否为草稿选用的录音
        public bool IsUse;
    }
}
