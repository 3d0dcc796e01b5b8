// Stand-in for EasyAR SDK 2.x: the image-target scripts; Name is the target's name (the app's prefab sets it).
using UnityEngine;

namespace EasyAR
{
    public class ImageTargetBaseBehaviour : MonoBehaviour
    {
        public string Name { get; set; } = string.Empty;
    }

    public class ImageTargetBehaviour : ImageTargetBaseBehaviour
    {
    }
}
