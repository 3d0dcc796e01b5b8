// Stand-in for Highlighting System (Deep Dream Games): one type, so that the app's `using HighlightingSystem;`
// line compiles; nothing uses it.
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour
    {
    }
}
