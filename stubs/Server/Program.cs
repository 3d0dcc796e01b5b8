// Part of the stand-in for the app's web API: the program's start.
namespace Server
{
    public static class Program
    {
        // dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
        public static void Main(string[] args)
        {
            ServerHost.Create(args, null).Run();
        }
    }
}
