// Stand-in for UnityEngine.Audio.AudioMixer (Unity engine): exposed float parameters.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : ScriptableObject
    {
        private readonly Dictionary<string, float> _exposed = new Dictionary<string, float>();

        // HOST: exposes a parameter with its starting value.
        public void Expose(string name, float value)
        {
            _exposed[name] = value;
        }

        public bool SetFloat(string name, float value)
        {
            if (!_exposed.ContainsKey(name))
            {
                return false;
            }

            _exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return _exposed.TryGetValue(name, out value);
        }
    }
}
