// Stand-in for UnityEngine.Object (Unity engine): null-equality of destroyed objects, Instantiate, Destroy, find.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public enum FindObjectsInactive
    {
        Exclude,
        Include
    }

    public enum FindObjectsSortMode
    {
        None,
        InstanceID
    }

    public class Object
    {
        private static int _nextId;
        private readonly int _id = Interlocked.Increment(ref _nextId);
        private string _name = "";
        internal bool _destroyed;

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => _name;

        internal virtual void SetName(string value) => _name = value;

        public int GetInstanceID() => _id;

        public override string ToString() => $"{name} ({GetType().FullName})";

        public override bool Equals(object other) => other is Object o ? this == o : other == null && _destroyed;

        public override int GetHashCode() => _id;

        public static bool operator ==(Object x, Object y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            if (ReferenceEquals(y, null))
            {
                return x._destroyed;
            }
            return ReferenceEquals(x, null) && y._destroyed;
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => !ReferenceEquals(exists, null) && !exists._destroyed;

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Cloner.Clone(original, null, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Cloner.Clone(original, parent, position, rotation);

        /// <summary>
        /// Destruction is immediate here, while Unity defers it until after the current Update
        /// loop. A Transform takes its whole object with it, where Unity refuses and logs an error.
        /// </summary>
        public static void Destroy(Object obj)
        {
            switch (obj)
            {
                case null:
                    return;
                case GameObject go:
                    go.DestroyTree();
                    break;
                case Transform t:
                    t.gameObject.DestroyTree();
                    break;
                case Component c:
                    c.DestroyComponent();
                    break;
                default:
                    obj._destroyed = true;
                    break;
            }
        }

        /// <summary>
        /// Marks the root of a child's hierarchy, while Unity only accepts root objects and warns
        /// for a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject._dontDestroyOnLoad = true;
            }
        }

        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
        {
            var found = new List<T>();
            foreach (var go in GameObject.All.ToArray())
            {
                if (go._destroyed || (findObjectsInactive == FindObjectsInactive.Exclude && !go.activeInHierarchy))
                {
                    continue;
                }
                if (go is T self)
                {
                    found.Add(self);
                }
                found.AddRange(go._components.OfType<T>());
            }
            if (sortMode == FindObjectsSortMode.InstanceID)
            {
                found.Sort((a, b) => a.GetInstanceID().CompareTo(b.GetInstanceID()));
            }
            return found.ToArray();
        }
    }
}
