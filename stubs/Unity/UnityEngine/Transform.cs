// Stand-in for UnityEngine.Transform and RectTransform (Unity engine): the hierarchy and local placement.
namespace UnityEngine
{
    public class Transform : Component
    {
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Transform parent
        {
            get => gameObject._parent?.transform;
            set => SetParent(value);
        }

        public Transform root => parent == null ? this : parent.root;
        public int childCount => gameObject._children.Count;

        /// <summary>
        /// The world position here is the parent's position plus localPosition, ignoring the
        /// parent's rotation and scale, which Unity applies.
        /// </summary>
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        /// <summary>
        /// Rotation here is just localRotation; Unity combines it with each parent's rotation.
        /// </summary>
        public Quaternion rotation
        {
            get => localRotation;
            set => localRotation = value;
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            var world = position;
            gameObject.SetParent(parent?.gameObject);
            if (worldPositionStays)
            {
                position = world;
            }
        }

        public Transform GetChild(int index) => gameObject._children[index].transform;

        public Transform Find(string n)
        {
            var current = this;
            foreach (var part in n.Split('/'))
            {
                current = current.FindChild(part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        private Transform FindChild(string n)
        {
            foreach (var child in gameObject._children)
            {
                if (child.name == n)
                {
                    return child.transform;
                }
            }
            return null;
        }

        internal virtual void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localScale = other.localScale;
            localRotation = other.localRotation;
        }
    }

    public sealed class RectTransform : Transform
    {
    }
}
