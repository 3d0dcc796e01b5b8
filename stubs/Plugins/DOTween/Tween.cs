// Stand-in for DOTween: tweens over simulated time. A Tweener moves one value of its target from the value
// at its start to the end value; a Sequence plays appended tweens one after another and joined ones
// alongside the one before. Easing is linear whatever the Ease: nothing is drawn, only the end values and
// the timing of OnComplete matter to the app.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// DOTween's Ease has many more curves. This stub defines only InOutQuad and plays every ease
    /// linearly.
    /// </summary>
    public enum Ease
    {
        InOutQuad
    }

    /// <summary>
    /// DOTween also has Yoyo and Incremental loops. Here every loop restarts from the start values.
    /// </summary>
    public enum LoopType
    {
        Restart
    }

    /// <summary>
    /// Only FastBeyond360 is defined here. DOTween also has Fast, WorldAxisAdd and LocalAxisAdd.
    /// </summary>
    public enum RotateMode
    {
        FastBeyond360
    }

    public abstract class Tween
    {
        internal int loops = 1;
        internal TweenCallback onComplete;
        internal bool playing = true;
        internal bool started;
        internal float elapsed;

        // One loop's length.
        internal abstract float Duration { get; }

        internal abstract object Target { get; }

        internal abstract bool TargetAlive();

        // Takes the start values when the tween first plays.
        internal abstract void Startup();

        // Shows the tween at a time within one loop.
        internal abstract void Apply(float loopTime);

        // All loops' length, one loop when nested in a sequence with endless loops.
        internal float FullDuration(bool nested)
        {
            return loops < 0 ? (nested ? Duration : float.PositiveInfinity) : Duration * Math.Max(1, loops);
        }

        // Shows the tween at a time since its start (loops restart from the start values).
        internal void Goto(float time, bool nested)
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            float d = Duration;
            float full = FullDuration(nested);
            if (d <= 0f || time >= full - 0.0001f)
            {
                Apply(d);
                return;
            }
            Apply(time - (float)Math.Floor(time / d) * d);
        }

        // Advances a top-level tween; true once its last loop is done.
        internal bool Step(float deltaTime)
        {
            elapsed += deltaTime;
            Goto(elapsed, false);
            return elapsed >= FullDuration(false) - 0.0001f;
        }

        internal void Restart()
        {
            elapsed = 0f;
            playing = true;
            if (started)
            {
                Apply(0f);
            }
        }
    }

    public class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly float duration;
        // Reads the start value and gives the setter for a fraction 0..1 of the way to the end value.
        readonly Func<Action<float>> startup;
        Action<float> set;

        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> startup)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            DOTween.Add(this);
        }

        internal override float Duration
        {
            get { return duration; }
        }

        internal override object Target
        {
            get { return target; }
        }

        internal override bool TargetAlive()
        {
            return target != null;
        }

        internal override void Startup()
        {
            set = startup();
        }

        internal override void Apply(float loopTime)
        {
            set(duration <= 0f ? 1f : Math.Min(1f, loopTime / duration));
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public Tween tween;
            public float at;
        }

        readonly List<Item> items = new List<Item>();
        float lastAt;

        internal Sequence()
        {
        }

        internal override float Duration
        {
            get
            {
                float d = 0f;
                foreach (Item i in items)
                {
                    d = Math.Max(d, i.at + i.tween.FullDuration(true));
                }
                return d;
            }
        }

        internal override object Target
        {
            get { return null; }
        }

        internal override bool TargetAlive()
        {
            return items.TrueForAll(i => i.tween.TargetAlive());
        }

        internal override void Startup()
        {
        }

        // Tweens not yet reached are put back to their start (latest first), then the reached ones play.
        internal override void Apply(float loopTime)
        {
            for (int n = items.Count - 1; n >= 0; n--)
            {
                if (loopTime < items[n].at && items[n].tween.started)
                {
                    items[n].tween.Apply(0f);
                }
            }
            foreach (Item i in items)
            {
                if (loopTime >= i.at)
                {
                    i.tween.Goto(loopTime - i.at, true);
                }
            }
        }

        internal Sequence Insert(Tween t, bool join)
        {
            DOTween.Remove(t);
            float at = join ? lastAt : Duration;
            items.Add(new Item { tween = t, at = at });
            lastAt = at;
            return this;
        }
    }
}
