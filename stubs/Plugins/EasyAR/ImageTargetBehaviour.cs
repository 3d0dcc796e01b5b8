// Stand-in for EasyAR SDK 2.x: the image-target scripts; Name is the target's name (the app's prefab sets it).
// The target is found when the camera sees its picture and lost when it sees something else.
using System;
using UnityEngine;

namespace EasyAR
{
    public class ImageTargetBaseBehaviour : MonoBehaviour
    {
        bool tracked;

        public string Name { get; set; } = string.Empty;

        public event Action<ImageTargetBaseBehaviour> TargetFound;

        public event Action<ImageTargetBaseBehaviour> TargetLost;

        internal void Track(bool seen)
        {
            if (seen != tracked)
            {
                tracked = seen;
                (seen ? TargetFound : TargetLost)?.Invoke(this);
            }
        }
    }

    public class ImageTargetBehaviour : ImageTargetBaseBehaviour
    {
    }
}
