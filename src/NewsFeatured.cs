/// <summary>
/// The counter properties are backed by private fields starting at 0, which is also the int
/// default.
/// </summary>
public class NewsFeatured
{
    /// <summary>
    /// ID
    /// </summary>
    public int Id { get; set; }
    /// <summary>
    /// 标题
    /// </summary>
    public string Title { get; set; }
    /// <summary>
    /// 缩略图
    /// </summary>
    public string Thunb { get; set; }
    /// <summary>
    /// 简介
    /// </summary>
    public string Describ { get; set; }
    /// <summary>
    /// 内容
    /// </summary>
    public string Intro { get; set; }
    /// <summary>
    /// 发布人
    /// </summary>
    public string EditUser { get; set; }
    /// <summary>
    /// 发布人头像
    /// </summary>
    public string Avatar { get; set; }
    /// <summary>
    /// 发布时间
    /// </summary>
    public string EditDate { get; set; }
    /// <summary>
    /// 课程等级
    /// </summary>
    public string Levels { get; set; }
    /// <summary>
    /// 课程名称
    /// </summary>
    public string CourseTitle { get; set; }

    /// <summary>
    /// 机构名称
    /// </summary>
    public string OrganName { get; set; }

    /// <summary>浏览次数</summary>
    private int _LookCount = 0;

    /// <summary>收藏数量</summary>
    private int _CollectionCount = 0;

    /// <summary>收藏成员数量</summary>
    private int _CollectionInfantCount = 0;

    /// <summary>点赞数量</summary>
    private int _LikeCount = 0;

    private int _LikeInfantCount = 0;
    /// <summary>
    /// 浏览次数
    /// </summary>
    public int LookCount
    {
        // These getters and setters pass values through unchecked, so negative counts are stored
        // as given.
        get { return _LookCount; }
        set { _LookCount = value; }
    }

    /// <summary>
    /// 收藏数量
    /// </summary>
    public int CollectionCount
    {
        get { return _CollectionCount; }
        set { _CollectionCount = value; }
    }


    /// <summary>
    /// 收藏成员数量
    /// </summary>
    public int CollectionInfantCount
    {
        get { return _CollectionInfantCount; }
        set { _CollectionInfantCount = value; }
    }

    /// <summary>
    /// 点赞数量
    /// </summary>
    public int LikeCount
    {
        get { return _LikeCount; }
        set { _LikeCount = value; }
    }

    /// <summary>
    /// 成员点赞数量
    /// </summary>
    public int LikeInfantCount
    {
        get { return _LikeInfantCount; }
        set { _LikeInfantCount = value; }
    }

    /// <summary>
    /// 点赞类型。 1动态 2课程 3项目 4文章 5 创意工坊 6文章评论
    /// </summary>
    private int _SourceType = 0;

    /// <summary>
    /// 表主键ID
    /// </summary>
    private int _SourceId = 0;

    /// <summary>
    /// 点赞类型。 1动态 2课程 3项目 4文章 5 创意工坊 6文章评论
    /// </summary>
    public int SourceType
    {
        // Valid codes are 1 to 6 as listed above. The starting value 0 matches none of them.
        get { return _SourceType; }
        set { _SourceType = value; }
    }

    /// <summary>
    /// 表主键ID
    /// </summary>
    public int SourceId
    {
        // The row key in whichever table SourceType names. It is 0 until set.
        get { return _SourceId; }
        set { _SourceId = value; }
    }


}
