// Stand-in for UnityEngine.Animator and AnimatorStateInfo (Unity engine): named states whose normalizedTime grows with Time.time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly string _name;

        internal AnimatorStateInfo(string name, float length, float normalizedTime)
        {
            _name = name;
            this.length = length;
            this.normalizedTime = normalizedTime;
        }

        public float length { get; }

        public float normalizedTime { get; }

        public bool IsName(string name)
        {
            return _name != null && _name == name;
        }
    }

    public class Animator : Behaviour
    {
        [Serializable]
        private class State
        {
            public string Name;
            public float Length;
        }

        [SerializeField] private List<State> _states = new List<State>();
        private State _current;
        private float _startTime;

        // HOST: adds (or resizes) a state of the controller with its length in seconds.
        public void AddState(string stateName, float length)
        {
            _states.RemoveAll(s => s.Name == stateName);
            _states.Add(new State { Name = stateName, Length = length });
        }

        public void Play(string stateName)
        {
            var state = _states.Find(s => s.Name == stateName);
            if (state == null)
            {
                Debug.LogWarning($"Animator.GotoState: State could not be found: {stateName}");
                return;
            }

            _current = state;
            _startTime = Time.time;
        }

        /// <summary>
        /// The layer index is ignored, because every layer reads the one current state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (_current == null)
            {
                return default;
            }

            var elapsed = Time.time - _startTime;
            var normalized = _current.Length > 0f ? elapsed / _current.Length : 1f;
            return new AnimatorStateInfo(_current.Name, _current.Length, normalized);
        }
    }
}
