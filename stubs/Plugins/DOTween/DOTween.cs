// Stand-in for DOTween: the DOTween entry point and its hidden driver, which advances every live tween
// by Time.deltaTime each frame of the player loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        // The playing (or paused) top-level tweens; tweens put in a sequence are played by the sequence.
        static readonly List<Tween> live = new List<Tween>();
        // Made on the first tween; a reboot of the app resets it to null with the other statics.
        static GameObject driver;

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            Add(s);
            return s;
        }

        internal static void Add(Tween t)
        {
            if (driver == null)
            {
                driver = new GameObject("[DOTween]");
                driver.AddComponent<DOTweenDriver>();
            }
            live.Add(t);
        }

        internal static void Remove(Tween t)
        {
            live.Remove(t);
        }

        // The live top-level tweens on a target (DORestart, DOPause).
        internal static List<Tween> TweensOf(object target)
        {
            return live.FindAll(t => t.Target == target);
        }

        internal static void Advance(float deltaTime)
        {
            foreach (Tween t in live.ToArray())
            {
                if (!live.Contains(t) || !t.playing)
                {
                    continue;
                }
                if (!t.TargetAlive())
                {
                    // Its target was destroyed: dropped silently, as DOTween's safe mode does.
                    live.Remove(t);
                    continue;
                }
                if (t.Step(deltaTime))
                {
                    live.Remove(t);
                    if (t.onComplete != null)
                    {
                        try
                        {
                            t.onComplete();
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
                        }
                    }
                }
            }
        }
    }

    // The hidden object's script: one Update advances all tweens.
    internal sealed class DOTweenDriver : MonoBehaviour
    {
        void Update()
        {
            DOTween.Advance(Time.deltaTime);
        }
    }
}
