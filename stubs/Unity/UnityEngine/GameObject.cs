// Stand-in for UnityEngine.GameObject (Unity engine): components, hierarchy, activation and destruction.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> All = new();

        internal readonly List<Component> _components = new();
        internal readonly List<GameObject> _children = new();
        internal GameObject _parent;
        internal bool _activeSelf = true;
        internal bool _dontDestroyOnLoad;
        internal event Action Destroyed;
        private bool _destroying;
        private Transform _transform;

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            All.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform => _transform;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && !_destroying && !_destroyed && (_parent == null || _parent.activeInHierarchy);

        public void SetActive(bool value)
        {
            // A destroyed object ignores this call here, while Unity throws
            // MissingReferenceException.
            if (_activeSelf != value && !_destroyed)
            {
                _activeSelf = value;
                Refresh();
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && transform is not RectTransform)
                {
                    var rect = new RectTransform();
                    rect.CopyFrom(transform);
                    transform._destroyed = true;
                    rect._gameObject = this;
                    _components[_components.IndexOf(_transform)] = rect;
                    _transform = rect;
                }
                return transform;
            }
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var type in new[] { required.m_Type0, required.m_Type1, required.m_Type2 })
                {
                    if (type != null && GetComponent(type) == null)
                    {
                        AddComponent(type);
                    }
                }
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            component.Refresh();
            return component;
        }

        internal void Attach(Component component)
        {
            _transform ??= component as Transform;
            component._gameObject = this;
            _components.Add(component);
            component.Attached();
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);

        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) =>
            GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, found, includeInactive);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> found, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            found.AddRange(go._components.OfType<T>());
            foreach (var child in go._children)
            {
                Collect(child, found, includeInactive);
            }
        }

        internal void SetParent(GameObject parent)
        {
            if (_parent == parent)
            {
                return;
            }
            _parent?._children.Remove(this);
            _parent = parent;
            parent?._children.Add(this);
            Refresh();
        }

        // Brings every component in this subtree in line with its activeInHierarchy.
        internal void Refresh()
        {
            foreach (var component in _components.ToArray())
            {
                component.Refresh();
            }
            foreach (var child in _children.ToArray())
            {
                child.Refresh();
            }
        }

        internal void DestroyTree()
        {
            if (_destroyed || _destroying)
            {
                return;
            }
            _destroying = true;
            Refresh();
            Finish();
            _parent?._children.Remove(this);
            _parent = null;
        }

        private void Finish()
        {
            _destroying = true;
            foreach (var component in _components.ToArray())
            {
                component.DestroyNow();
            }
            foreach (var child in _children.ToArray())
            {
                child.Finish();
            }
            _destroyed = true;
            All.Remove(this);
            var destroyed = Destroyed;
            Destroyed = null;
            destroyed?.Invoke();
        }

        internal static void DestroyAll(bool keepDontDestroyOnLoad)
        {
            foreach (var go in All.ToArray())
            {
                if (go._parent == null && !(keepDontDestroyOnLoad && go._dontDestroyOnLoad))
                {
                    go.DestroyTree();
                }
            }
        }
    }
}
