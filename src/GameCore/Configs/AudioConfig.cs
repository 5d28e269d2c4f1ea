/*
 * Config asset that groups sound clips under the AudioSource prefab that should play them. Each
 * binding lists pairs of a Clip value and an AudioClip, and GetPrefabForClip scans the bindings in
 * order for the first one holding the requested Clip.
 */
using System.Collections.Generic;
using Core.Configs;
using GameCore.Services;
using UnityEngine;

#nullable enable

namespace GameCore.Configs
{
    [System.Serializable]
    public class Sound
    {
        /// <summary>
        /// The Clip enum value this AudioClip is looked up by.
        /// </summary>
        [field: SerializeField] public Clip Type { get; private set; }
        [field: SerializeField] public AudioClip Clip { get; private set; }
    }

    [System.Serializable]
    public class SoundPrefabBinding
    {
        [field: SerializeField] public AudioSource AudioSourcePrefab { get; private set; }
        [field: SerializeField] public List<Sound> Sounds { get; private set; }
    }


    [CreateAssetMenu(menuName = AssetMenuPaths.GameConfigurations + nameof(AudioConfig), fileName = nameof(AudioConfig))]
    public class AudioConfig : Config
    {
        [SerializeField] private List<SoundPrefabBinding> _soundPrefabBindings = new();
        
        
        public AudioSource? GetPrefabForClip(Clip clip)
        {
            foreach (SoundPrefabBinding binding in _soundPrefabBindings)
            {
                // A clip listed in several bindings resolves to the first; a binding whose Sounds
                // list is null throws here.
                if (binding.Sounds.Exists(s => s.Type == clip))
                {
                    return binding.AudioSourcePrefab;
                }
            }

            // Returns null with a warning instead of throwing, so callers must check the result.
            Debug.LogWarning($"No prefab found for clip: {clip}");
            return null;
        }

        /// <summary>
        /// A read-only view of the serialized list itself, not a copy.
        /// </summary>
        public IReadOnlyList<SoundPrefabBinding> SoundPrefabBindings => _soundPrefabBindings;
    }
}
