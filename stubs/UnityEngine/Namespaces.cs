// Stand-in for the Unity engine: namespaces the scripts import without using anything from them.
namespace UnityEngine.Video
{
    public sealed class VideoPlayer
    {
    }
}

namespace UnityEngine.Networking
{
    public sealed class UnityWebRequest
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public sealed class SceneManager
    {
    }
}
