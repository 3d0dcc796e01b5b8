// Stand-in for the Unity engine: what a coroutine can wait on.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        // Done once the frame after it was made has begun.
        internal int readyFrame = PlayerLoop.FrameCount + 1;

        public bool isDone
        {
            get { return PlayerLoop.FrameCount >= readyFrame; }
        }

        /// <summary>
        /// Jumps straight from 0 to 1 when isDone turns true, unlike Unity, which reports partial
        /// progress while loading.
        /// </summary>
        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        internal Object loaded;

        /// <summary>
        /// Gives null until isDone, unlike Unity, where reading asset early makes the load finish
        /// at once and returns it.
        /// </summary>
        public Object asset
        {
            get { return isDone ? loaded : null; }
        }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        internal Object loaded;

        public Object asset
        {
            get { return isDone ? loaded : null; }
        }
    }

    // A running coroutine: a stack of iterators (a yielded IEnumerator runs nested) and what it waits on.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal float resumeAt;
        internal int resumeFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }
}
