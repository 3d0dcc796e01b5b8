// Stand-in for DOTween: the settings extensions (SetEase, SetLoops, OnComplete, Append, Join) and the
// Transform/Component shortcuts (DOLocalMove, DOScale, DORotate, DORestart, DOPause).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        // Easing is linear here whatever the Ease (see Tween.cs).
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t;
        }

        // -1 loops forever; each loop restarts from the start values.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        /// <summary>
        /// The loopType is ignored here, so Yoyo and Incremental loops replay from the start values
        /// as Restart does, unlike DOTween, which honours the type.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            return s.Insert(t, false);
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            return s.Insert(t, true);
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// snapping is ignored in this stub, whereas DOTween rounds the moved values to whole
        /// numbers when it is true.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 from = target.localPosition;
                return p => target.localPosition = Vector3.Lerp(from, endValue, p);
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return p => target.localScale = Vector3.Lerp(from, endValue, p);
            });
        }

        // The Euler angles go from the start ones to the end ones as numbers, beyond 360 if so.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            // The RotateMode argument is ignored here, whereas DOTween's default Fast mode turns
            // the shortest way round.
            return new Tweener(target, duration, () =>
            {
                Vector3 from = EulerAngles(target.localRotation);
                return p => target.localRotation = Quaternion.Euler(Vector3.Lerp(from, endValue, p));
            });
        }

        public static int DORestart(this Component target, bool includeDelay = true)
        {
            List<Tween> tweens = DOTween.TweensOf(target);
            foreach (Tween t in tweens)
            {
                t.Restart();
            }
            return tweens.Count;
        }

        public static int DOPause(this Component target)
        {
            int paused = 0;
            foreach (Tween t in DOTween.TweensOf(target))
            {
                if (t.playing)
                {
                    t.playing = false;
                    paused++;
                }
            }
            return paused;
        }

        // Unity's Euler angles (Z, then X, then Y; degrees in 0..360) of a rotation.
        static Vector3 EulerAngles(Quaternion q)
        {
            double sinX = Math.Max(-1.0, Math.Min(1.0, 2.0 * (q.w * q.x - q.y * q.z)));
            double x = Math.Asin(sinX);
            double y = Math.Atan2(2.0 * (q.w * q.y + q.x * q.z), 1.0 - 2.0 * (q.x * q.x + q.y * q.y));
            double z = Math.Atan2(2.0 * (q.w * q.z + q.x * q.y), 1.0 - 2.0 * (q.x * q.x + q.z * q.z));
            return new Vector3(Degrees(x), Degrees(y), Degrees(z));
        }

        static float Degrees(double radians)
        {
            double d = radians * 180.0 / Math.PI;
            d = Math.Round(d, 4) % 360.0;
            return (float)(d < 0.0 ? d + 360.0 : d);
        }
    }
}
