// Stand-in for UnityEngine.Animation and AnimationClip (Unity engine): a named clip plays for its length on Time.time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        // HOST setter: Unity derives the length from the clip's curves.
        public float length { get; set; }
    }

    public sealed class Animation : Behaviour
    {
        [Serializable]
        private class NamedClip
        {
            public string Name;
            public AnimationClip Clip;
        }

        [SerializeField] private List<NamedClip> _clips = new List<NamedClip>();
        private AnimationClip _playing;
        private float _startTime;

        /// <summary>
        /// There are no wrap modes here, so even a clip meant to loop stops counting as playing
        /// after its length, unlike Unity.
        /// </summary>
        public bool isPlaying => _playing != null && Time.time - _startTime < _playing.length;

        public void AddClip(AnimationClip clip, string newName)
        {
            _clips.RemoveAll(c => c.Name == newName);
            _clips.Add(new NamedClip { Name = newName, Clip = clip });
        }

        public AnimationClip GetClip(string name)
        {
            return _clips.Find(c => c.Name == name)?.Clip;
        }

        public bool Play(string animation)
        {
            var clip = GetClip(animation);
            if (clip == null)
            {
                return false;
            }

            _playing = clip;
            _startTime = Time.time;
            return true;
        }

        public bool IsPlaying(string name)
        {
            return isPlaying && GetClip(name) == _playing;
        }
    }
}
