/*
 * A data model for one entry in a works list: id, name, thumbnail, description, author and avatar,
 * an optional add time, course level and title, organisation name, and an IsPrize code.
 */
using System;
using UnityEngine;
/// <summary>
/// 作品-作品列表模型
/// </summary>
public class MyH5WorkListItem
{
    /// <summary>
    /// 是否属于获奖作品。0=>不属于  1=>已获奖 2=>待获奖
    /// </summary>
    public int IsPrize { get; set; }

    public int Id { get; set; }

    public string Name { get; set; }

    public string Thumb { get; set; }

    public string Describ { get; set; }

    public string AddUser { get; set; }

    public string Avatar { get; set; }

    public DateTime? AddDateTime { get; set; }

    public string CourseLevels { get; set; }

    public string CourseTitle { get; set; }

    public string OrganName { get; set; }

}
