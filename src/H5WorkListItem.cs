using System;
using UnityEngine;

/// <summary>
/// These members are properties, not fields. Unity's JsonUtility serializes only fields, so
/// [Serializable] alone does not let it fill them.
/// </summary>
[Serializable]
/// <summary>
/// 其它小朋友分享作品列表
/// </summary>
public class H5WorkListItem
{
    public int Id { get; set; }

    public string Name { get; set; }

    public string Thumb { get; set; }

    public string Describ { get; set; }

    public string AddUser { get; set; }

    public string Avatar { get; set; }

    /// <summary>
    /// Nullable, so a work without a date stays null rather than DateTime.MinValue.
    /// </summary>
    public DateTime? AddDateTime { get; set; }

    public string CourseLevels { get; set; }

    public string CourseTitle { get; set; }

    public string OrganName { get; set; }

    /// <summary>
    /// 收藏人数
    /// </summary>
    public int CollectionCount { get; set; }

    /// <summary>
    /// 小朋友收藏人数
    /// </summary>
    public int CollectionInfantCount { get; set; }

    /// <summary>
    /// 点赞数
    /// </summary>
    public int LikeCount { get; set; }

    /// <summary>
    /// 小朋友点赞数
    /// </summary>
	public int LikeInfantCount { get; set; }

    /// <summary>
    /// 作品浏览数
    /// </summary>
    public int ReadCount { get; set; }

	public int IsCreativeLibrary { get; set; }


    /// <summary>
    /// 是否属于精选作品
    /// </summary>
    public int IsFeatured { get; set; }
    /// <summary>
    /// 视频URL
    /// </summary>
    public string VideoURL { get; set; }

    /// <summary>
    /// 所属主题（ 1动植物 2音乐 3运动 4小小探索家 5艺术大师班 6全能英文课 7传统文化 8自然科学）
    /// </summary>
    public string CreativeTheme { get; set; }

}
