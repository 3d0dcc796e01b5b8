// Stand-in for DOTween: the UI module's shortcuts (DOColor on Image and Text, DOFade on Graphic).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return ColorTween(target, endValue, duration, false);
        }

        public static Tweener DOColor(this Text target, Color endValue, float duration)
        {
            return ColorTween(target, endValue, duration, false);
        }

        // Changes color.a only.
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return ColorTween(target, new Color(0f, 0f, 0f, endValue), duration, true);
        }

        static Tweener ColorTween(Graphic target, Color endValue, float duration, bool alphaOnly)
        {
            return new Tweener(target, duration, () =>
            {
                Color from = target.color;
                Color to = alphaOnly ? new Color(from.r, from.g, from.b, endValue.a) : endValue;
                // The channels move linearly here even when no ease is set, whereas DOTween then
                // applies its default ease, OutQuad unless changed.
                return p => target.color = new Color(
                    from.r + (to.r - from.r) * p,
                    from.g + (to.g - from.g) * p,
                    from.b + (to.b - from.b) * p,
                    from.a + (to.a - from.a) * p);
            });
        }
    }
}
