// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine): the lifecycle of a component.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        private static readonly string[] MessageNames =
            { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "FixedUpdate", "OnDisable", "OnDestroy" };
        private static readonly Dictionary<Type, MethodInfo[]> Messages = new();
        internal static readonly List<Component> Updatables = new();

        internal GameObject _gameObject;
        internal bool _awoken;
        internal bool _enabledNow;
        internal bool _started;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;

        internal override string GetName() => _gameObject?.name ?? base.GetName();

        internal override void SetName(string value)
        {
            if (_gameObject != null)
            {
                _gameObject.name = value;
            }
            else
            {
                base.SetName(value);
            }
        }

        internal virtual bool IsEnabled => true;

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);

        internal static MethodInfo[] MessagesOf(Type type)
        {
            lock (Messages)
            {
                if (Messages.TryGetValue(type, out var found))
                {
                    return found;
                }
                found = new MethodInfo[MessageNames.Length];
                for (var i = 0; i < MessageNames.Length; i++)
                {
                    for (var t = type; t != null && found[i] == null; t = t.BaseType)
                    {
                        found[i] = t.GetMethod(MessageNames[i],
                            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                            null, Type.EmptyTypes, null);
                    }
                }
                return Messages[type] = found;
            }
        }

        // 0 Awake, 1 OnEnable, 2 Start, 3 Update, 4 LateUpdate, 5 FixedUpdate, 6 OnDisable, 7 OnDestroy.
        internal void Send(int message)
        {
            var method = MessagesOf(GetType())[message];
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal void Attached()
        {
            var messages = MessagesOf(GetType());
            if (messages[2] != null || messages[3] != null || messages[4] != null || messages[5] != null)
            {
                Updatables.Add(this);
            }
        }

        // Runs Awake, OnEnable and OnDisable so the component matches its object's state.
        internal void Refresh()
        {
            var running = !_destroyed && _gameObject != null && _gameObject.activeInHierarchy;
            if (running && !_awoken)
            {
                _awoken = true;
                Send(0);
                running = !_destroyed && _gameObject.activeInHierarchy;
            }
            var enable = running && IsEnabled;
            if (enable && !_enabledNow)
            {
                _enabledNow = true;
                Send(1);
            }
            else if (!enable && _enabledNow)
            {
                _enabledNow = false;
                Send(6);
            }
        }

        /// <summary>
        /// OnDisable, OnDestroy and removal from the object all happen inside this call, while
        /// Unity's Destroy waits until after the current Update loop.
        /// </summary>
        internal void DestroyComponent()
        {
            if (_destroyed || this is Transform)
            {
                return;
            }
            if (_enabledNow)
            {
                _enabledNow = false;
                Send(6);
            }
            DestroyNow();
        }

        internal void DestroyNow()
        {
            if (_destroyed)
            {
                return;
            }
            if (_awoken)
            {
                Send(7);
            }
            _destroyed = true;
            _gameObject?._components.Remove(this);
            Updatables.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    Refresh();
                }
            }
        }

        internal override bool IsEnabled => _enabled;
    }

    public class MonoBehaviour : Behaviour
    {
    }
}
