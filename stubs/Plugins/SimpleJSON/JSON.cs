// Stand-in for SimpleJSON (JSON DOM for Unity): the static JSON.Parse entry point.
namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }
}
