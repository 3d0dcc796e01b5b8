// Stand-in for the Unity engine: what would draw or show the scene — Camera, Light, Handheld (full-screen
// movies, left to the phone), FullScreenMovieControlMode, TouchScreenKeyboard. Nothing is drawn here.
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public int cullingMask { get; set; } = -1;

        // The first enabled camera of an active object tagged MainCamera, else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera any = null;
                foreach (GameObject go in PlayerLoop.SceneObjects(true))
                {
                    Camera cam = go.components.OfType<Camera>().FirstOrDefault(c => !c.destroyed && c.enabled);
                    if (cam == null)
                    {
                        continue;
                    }
                    if (go.tag == "MainCamera")
                    {
                        return cam;
                    }
                    any = any ?? cam;
                }
                return any;
            }
        }

        // Nothing is drawn, so screen and world coincide.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public enum FullScreenMovieControlMode
    {
        Full = 0
    }

    public static class Handheld
    {
        // The phone's own player would show the movie: the call is recorded as a native one.
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            NativeSide.Record("Handheld.PlayFullScreenMovie", new object[] { path, bgColor, controlMode });
            return true;
        }
    }

    public class TouchScreenKeyboard
    {
        // No on-screen keyboard: an empty area.
        public static Rect area
        {
            get { return new Rect(0f, 0f, 0f, 0f); }
        }
    }
}
