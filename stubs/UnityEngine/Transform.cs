// Stand-in for the Unity engine: Transform and RectTransform, the hierarchy of objects.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        // World and local placement are the same here: nothing is drawn.
        public Vector3 position
        {
            get { return localPosition; }
            set { localPosition = value; }
        }

        public Quaternion rotation
        {
            get { return localRotation; }
            set { localRotation = value; }
        }

        /// <summary>
        /// Write-only here, while Unity's localEulerAngles can also be read back.
        /// </summary>
        public Vector3 localEulerAngles
        {
            set { localRotation = Quaternion.Euler(value); }
        }

        /// <summary>
        /// Adds the offset straight to localPosition without turning it by the rotation. Unity's
        /// Translate moves along the object's own axes, so the two agree only for an unrotated
        /// object.
        /// </summary>
        public void Translate(float x, float y, float z)
        {
            localPosition = new Vector3(localPosition.x + x, localPosition.y + y, localPosition.z + z);
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public void SetParent(Transform newParent)
        {
            PlayerLoop.Reparent(this, newParent);
        }

        // World and local placement being the same here, keeping either is the same move.
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            PlayerLoop.Reparent(this, parent);
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetAsLastSibling()
        {
            List<Transform> siblings = parentTransform != null ? parentTransform.children : null;
            if (siblings != null)
            {
                siblings.Remove(this);
                siblings.Add(this);
            }
            else
            {
                PlayerLoop.MoveRootLast(gameObject);
            }
        }

        // Finds a child by name or path; under a blank prefab a missing child is made, as the prefab held it.
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.gameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    if (!current.gameObject.blank)
                    {
                        return null;
                    }
                    GameObject made = new GameObject(part, current.gameObject.isAsset);
                    made.blank = true;
                    PlayerLoop.Reparent(made.transform, current);
                    next = made.transform;
                }
                current = next;
            }
            return current;
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>
        /// The rect is always centred and sized by sizeDelta alone. In Unity it also depends on the
        /// pivot and on whether the anchors stretch.
        /// </summary>
        public Rect rect
        {
            get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        }
    }
}
