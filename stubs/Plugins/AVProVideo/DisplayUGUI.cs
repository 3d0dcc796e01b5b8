// Stand-in for RenderHeads AVPro Video 1.x: the UGUI graphic that shows a MediaPlayer's picture (the app
// only declares a field of this type).
namespace RenderHeads.Media.AVProVideo
{
    public class DisplayUGUI : UnityEngine.UI.Graphic
    {
    }
}
