/*
 * Plain serializable data for one show-work draft. Strings start empty and the list and nested
 * objects are created up front, so a new instance has no null members; MusicId and TemplateId
 * start at 0.
 */
using System;
using System.Collections.Generic;

namespace PriveRia
{
    // 创客秀作品（草稿）：名称、描述、照片、视频、录音、关联的课程与创意主题
    [Serializable]
    public class AddH5Work
    {
        public string InfantId = string.Empty;
        public string Name = string.Empty;
        public string Describ = string.Empty;
        // 本地照片路径（最多两张）
        public List<string> ImgURL = new List<string>();
        // 本地视频路径及其缩略图
        public string VideoURL = string.Empty;
        public string VideoTempThumb = string.Empty;
        public int MusicId;
        public int TemplateId;
        public H5WorkCreativeTheme CreativeTheme = new H5WorkCreativeTheme();
        public H5WorkCourse WorkCourse = new H5WorkCourse();
        public H5WorkRecord RecordInfo = new H5WorkRecord();
    }
}
