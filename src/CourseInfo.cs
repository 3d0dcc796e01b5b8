/*
 * CourseInfo is a property bag for one course. Its constructor sets seven string properties to
 * empty so they read as empty rather than null, and the rest keep their default values. ARShowMode
 * is a serializable record holding a type code, content URL, title and orientation code.
 */
using System;

/// <summary>
/// 课程类
/// </summary>
public class CourseInfo
{
    public CourseInfo()
    {
        this.ARName = string.Empty;
        this.Title = string.Empty;
        this.Describ = string.Empty;
        this.Introduce = string.Empty;
        this.Thumb = string.Empty;
        this.TvThumb = string.Empty;
        this.AudioURL = string.Empty;

    }

    public string Id { get; set; }
    public int Levels { get; set; }
    public string Theme { get; set; }
    public string InfantId { get; set; }
    public string OrganId { get; set; }
    public string Title { get; set; }
    public string ARName { get; set; }
    public string VideoURL { get; set; }
    public string AudioURL { get; set; }
    public string ImgURL { get; set; }
    public int MusicId { get; set; }
    public int TemplateId { get; set; }
    public string Name { get; set; }
    public string Describ { get; set; }
    public string Thumb { get; set; }
    public string TvThumb { get; set; }
    public string Introduce { get; set; }
    public int IsSaveH5Work { get; set; }
    public int IsLib { get; set; }
    /// <summary>
    /// Marked [Obsolete], so any code that reads or writes ARModelUrl gets a compiler warning.
    /// </summary>
    [Obsolete]
    public string ARModelUrl { get; set; }
    public string CourseGroup { get; set; }
    public int CourseType { get; set; }
    public int ThemeCategory { get; set; }
    /// <summary>
    /// This property holds text, not an instance of the ARShowMode class declared below.
    /// </summary>
    public string ARShowMode { get; set; }
    public int CourseComplete1 { get; set; }
    public int CourseComplete2 { get; set; }
    public int CourseComplete3 { get; set; }
    public int CourseLastView { get; set; }
}
/// <summary>
/// [Serializable] lets Unity's serializer and JsonUtility handle instances, and they work on its
/// public fields.
/// </summary>
[Serializable]
public class ARShowMode
{
    public int Type;
    /// <summary>
    /// 图片或视频的url地址。如果是全屏播放视频时，这将指定视频的地址
    /// </summary>
    public string Content;
    /// <summary>
    /// 标题（当Type==2时，显示在顶部的title）
    /// </summary>
    public string Title;
    /// <summary>
    /// 屏幕转换方向（当Content为视频或者Type==图片时）. 1:Portrait;2:LandscapeRight3:LandscapeLeft
    /// </summary>
    public int ScreenOrientation;
}
