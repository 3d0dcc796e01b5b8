/*
 * Three window transition choices: none, Show, and FadeIn.
 */
namespace PriveRia
{
    // 窗体切换动画
    public enum WindowChangeAnimation
    {
        None,
        Show,
        FadeIn
    }
}
