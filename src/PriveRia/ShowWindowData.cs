namespace PriveRia
{
    // ShowWindow 的附加参数
    public class ShowWindowData
    {
    }
}
