// Stand-in for PureMVC (C# port): one type, so that the app's `using PureMVC.Patterns;` lines compile; nothing uses it.
namespace PureMVC.Patterns
{
    public class Facade
    {
    }
}
