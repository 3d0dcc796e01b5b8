/// <summary>
/// Holds one entry's title, contents, thunb, time and intro text, each starting as an empty string,
/// plus a bannerType code that starts at 0.
/// </summary>
public class Course
{
    public int id;
    public string title_Info;
    public string contents_Info;
    public string thunb_Info;
    public string doc_TimeInfo;
    public string intro_Info;
    public int bannerType = 0;   //0=>课程  1=>游戏   2=>动态   3=>网页

    public Course()
    {
        this.title_Info = string.Empty;
        this.contents_Info = string.Empty;
        this.thunb_Info = string.Empty;
        this.doc_TimeInfo = string.Empty;
        this.intro_Info = string.Empty;
        this.bannerType = 0;        
    }
}
