// Stand-in for TextMesh Pro (TMPro): the UGUI text. It derives from UnityEngine.UI.Text so that it keeps its
// text as a Text does and the screen (PlayerLoop.ScreenText) shows it as text.
namespace TMPro
{
    /// <summary>
    /// Derives from Text here, unlike TMPro, where it derives from TMP_Text.
    /// </summary>
    public class TextMeshProUGUI : UnityEngine.UI.Text
    {
    }
}
