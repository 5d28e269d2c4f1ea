/*
 * Plays pooled sound effects and a cycling music playlist through an audio mixer. Initialization
 * builds a map from clip types to audio clips. Play and RunPlaylist spawn pooled AudioSources
 * under the listener object, record them in a list of playing sounds and count spawns per source.
 * One-shot sounds are despawned after their clip length by ReturnToPoolAsync, unless they were
 * stopped or their source reused first. Volumes live in the mixer as decibels and are converted
 * back to linear gain when a source starts.
 */
using System.Collections.Generic;
using Core.LoopSystem;
using Core.Utils;
using Cysharp.Threading.Tasks;
using GameCore.Configs;
using Lean.Pool;
using UnityEngine;
using UnityEngine.Audio;

namespace GameCore.Services
{
    public class AudioService : Service, IAudioService
    {
        private readonly AudioMixer _audioMixer;
        private readonly GameObject _audioListener;
        private readonly AudioConfig _audioConfig;
        
        /// <summary>
        /// May contain null slots for types missing from the clip map.
        /// </summary>
        private AudioClip[] _playlist;
        private int _currentTrackIndex;
        /// <summary>
        /// Whether playback is requested, as opposed to _isPlaylistRunning, which tells whether the
        /// loop task is still alive.
        /// </summary>
        private bool _isPlaylistLooping;
        private bool _isPlaylistRunning;

        /// <summary>
        /// Names of exposed mixer parameters; SetFloat and GetFloat fail for names the mixer does
        /// not expose.
        /// </summary>
        private const string MusicVolumeParameter = "MusicVolume";
        private const string SfxVolumeParameter = "SfxVolume";

        /// <summary>
        /// Filled in OnInitializeAsync. Until then Play finds no clips and only logs warnings.
        /// </summary>
        private readonly Dictionary<Clip, AudioClip> _audioClips = new Dictionary<Clip, AudioClip>();
        private readonly List<(Clip Type, AudioSource Source)> _currentlyPlayingSounds = new List<(Clip, AudioSource)>();
        /// <summary>
        /// Counts the sounds each pooled source has been spawned for, so a delayed despawn can tell
        /// whether its source was reused since.
        /// </summary>
        private readonly Dictionary<AudioSource, int> _playsBySource = new Dictionary<AudioSource, int>();

        public AudioService(AudioMixer mixer, GameObject audioListener, GameCoreConfiguration gameCoreConfiguration)
        {
            _audioMixer = mixer;
            _audioListener = audioListener;
            _audioConfig = gameCoreConfiguration.AudioConfig;
        }

        /// <summary>
        /// Resolves each type to its clip and resets playback to the first track. A loop that is
        /// already running reads the new array from its next track onward.
        /// </summary>
        public void SetPlaylist(Clip[] playlist)
        {
            _playlist = new AudioClip[playlist.Length];

            for (var i = 0; i < playlist.Length; i++)
            {
                if (_audioClips.TryGetValue(playlist[i], out var clip))
                {
                    _playlist[i] = clip;
                }
                else
                {
                    CustomDebug.Warning($"Clip of type '{playlist[i]}' not found in audio clips.");
                }
            }

            _currentTrackIndex = 0;
        }

        public void StartPlaylist()
        {
            if (_playlist == null || _playlist.Length == 0)
            {
                CustomDebug.Warning("Playlist is empty or not set.");
                return;
            }

            _isPlaylistLooping = true;
            // A loop still running, also one stopped and waiting for its track to end, carries on
            // instead of a second one starting beside it.
            if (!_isPlaylistRunning)
            {
                RunPlaylist().Forget();
            }
        }

        /// <summary>
        /// Only clears the request flag. The current track plays to its end, and then the loop
        /// exits.
        /// </summary>
        public void StopPlaylist()
        {
            _isPlaylistLooping = false;
        }

        public void SetMusicVolume(float volume)
        {
            // Converts a linear 0..1 level to decibels: 1 gives 0 dB, 0.5 about -6 dB, 0.1 gives
            // -20 dB. Zero or below is clamped to -80 dB because Log10 of zero is undefined.
            float dB = volume > 0 ? Mathf.Log10(volume) * 20 : -80f;
            _audioMixer.SetFloat(MusicVolumeParameter, dB);
        }

        public void SetSfxVolume(float volume)
        {
            float dB = volume > 0 ? Mathf.Log10(volume) * 20 : -80f;
            _audioMixer.SetFloat(SfxVolumeParameter, dB);
        }

        /// <summary>
        /// Plays one sound on a pooled source. A type with no prefab does nothing and logs nothing.
        /// The requested volume is scaled by the current SFX gain, so 1 with the mixer at -6 dB
        /// gives about 0.5. Looping sounds are never returned automatically and must be stopped
        /// with StopAllOfType or StopLast.
        /// </summary>
        public void Play(Clip type, float volume = 1f, bool loop = false)
        {
            if (_audioClips.TryGetValue(type, out var audioClip))
            {
                var prefab = _audioConfig.GetPrefabForClip(type);
                
                if (prefab != null)
                {
                    var audioSource = LeanPool.Spawn(prefab, _audioListener.transform.position, Quaternion.identity, _audioListener.transform);
                    // Bumps this source's spawn count so the pending ReturnToPoolAsync can detect
                    // reuse.
                    _playsBySource[audioSource] = _playsBySource.GetValueOrDefault(audioSource) + 1;
                    audioSource.clip = audioClip;
                    audioSource.volume = volume * GetSfxVolume();
                    audioSource.loop = loop;
                    audioSource.Play();
                    _currentlyPlayingSounds.Add((type, audioSource));

                    if (!loop)
                    {
                        ReturnToPoolAsync(audioSource, audioClip.length).Forget();
                    }
                }
            }
            else
            {
                CustomDebug.Warning($"Clip of type '{type}' not found.");
            }
        }

        public void StopAllOfType(Clip type)
        {
            // Takes a snapshot before despawning, then drops every entry of the type, including
            // those whose source had already finished.
            var soundsToStop = _currentlyPlayingSounds.FindAll(sound => sound.Type == type);

            foreach (var (_, source) in soundsToStop)
            {
                // Only sources still playing are despawned here; finished ones are left to their
                // pending ReturnToPoolAsync.
                if (source.isPlaying)
                {
                    source.Stop();
                    LeanPool.Despawn(source);
                }
            }

            _currentlyPlayingSounds.RemoveAll(sound => sound.Type == type);
        }

        public void StopLast(Clip type)
        {
            // FindLast returns a default tuple when nothing matches, which the check below treats
            // as no match.
            var lastSound = _currentlyPlayingSounds.FindLast(sound => sound.Type == type);
            var (foundType, source) = lastSound;

            if (foundType != default || source != default)
            {
                if (source.isPlaying)
                {
                    source.Stop();
                    LeanPool.Despawn(source);
                }

                // The entry is removed even when its source had already stopped playing.
                _currentlyPlayingSounds.Remove(lastSound);
            }
        }

        public void SetAudioMixerParameter(string parameterName, float value)
        {
            // SetFloat returns false when the mixer has no exposed parameter with this name.
            bool success = _audioMixer.SetFloat(parameterName, value);
            
            if (!success)
            {
                CustomDebug.Warning($"Failed to set audio mixer parameter: {parameterName}");
            }
        }

        protected override UniTask OnInitializeAsync()
        {
            foreach (var prefabBinding in _audioConfig.SoundPrefabBindings)
            {
                foreach (var sound in prefabBinding.Sounds)
                {
                    // For a type bound more than once, the first clip wins and later ones are
                    // ignored.
                    if (!_audioClips.ContainsKey(sound.Type))
                    {
                        _audioClips[sound.Type] = sound.Clip;
                    }
                }
            }
            
            return base.OnInitializeAsync();
        }

        /// <summary>
        /// One pass per track: spawn a source, wait for the clip length, stop and despawn it, then
        /// move to the next index. With three tracks the order is 0, 1, 2, 0, and so on, until
        /// StopPlaylist clears the flag.
        /// </summary>
        private async UniTaskVoid RunPlaylist()
        {
            _isPlaylistRunning = true;
            while (_isPlaylistLooping)
            {
                if (_playlist.Length == 0)
                {
                    CustomDebug.Warning("Playlist is empty. Stopping playback.");
                    break;
                }

                var currentClip = _playlist[_currentTrackIndex];
                // The clip type is recovered through a reverse lookup in the clip map.
                var prefab = _audioConfig.GetPrefabForClip(GetClipType(currentClip));

                if (prefab != null)
                {
                    var audioSource = LeanPool.Spawn(prefab, _audioListener.transform.position, Quaternion.identity, _audioListener.transform);
                    _playsBySource[audioSource] = _playsBySource.GetValueOrDefault(audioSource) + 1;
                    audioSource.clip = currentClip;
                    audioSource.volume = GetMusicVolume();
                    audioSource.loop = false;
                    audioSource.Play();

                    _currentlyPlayingSounds.Add((GetClipType(currentClip), audioSource));
                    
                    // The wait is not cancelled by StopPlaylist, so a stop request takes effect
                    // only after the current track's length has passed.
                    await UniTask.Delay((int)(currentClip.length * 1000));

                    if (audioSource.isPlaying)
                    {
                        audioSource.Stop();
                    }

                    LeanPool.Despawn(audioSource);
                    _currentlyPlayingSounds.RemoveAll(sound => sound.Source == audioSource);
                }

                // Wraps the index, so the playlist repeats from the start.
                _currentTrackIndex = (_currentTrackIndex + 1) % _playlist.Length; // Циклическое воспроизведение плейлиста
            }

            // Cleared so that a later StartPlaylist can launch a fresh loop.
            _isPlaylistRunning = false;
        }

        /// <summary>
        /// Linear search that returns the first type whose clip is this same clip, or default when
        /// none matches.
        /// </summary>
        private Clip GetClipType(AudioClip clip)
        {
            foreach (var kvp in _audioClips)
            {
                if (kvp.Value == clip)
                {
                    return kvp.Key;
                }
            }
            return default;
        }

        private float GetMusicVolume()
        {
            _audioMixer.GetFloat(MusicVolumeParameter, out var dB);
            // Converts decibels back to linear gain: 0 dB gives 1, -20 dB gives 0.1, -80 dB gives
            // 0.0001.
            return Mathf.Pow(10f, dB / 20);
        }

        private float GetSfxVolume()
        {
            _audioMixer.GetFloat(SfxVolumeParameter, out var dB);
            return Mathf.Pow(10f, dB / 20);
        }

        private async UniTaskVoid ReturnToPoolAsync(AudioSource audioSource, float delay)
        {
            // Records the spawn count before waiting; a different count afterwards means the
            // source was spawned again for another sound.
            var playCount = _playsBySource[audioSource];
            await UniTask.Delay((int)(delay * 1000));

            // Skips sources already destroyed or despawned early, so they are not despawned twice,
            // and sources spawned again since for another sound.
            if (audioSource != null && audioSource.gameObject.activeInHierarchy && _playsBySource[audioSource] == playCount)
            {
                LeanPool.Despawn(audioSource);
                _currentlyPlayingSounds.RemoveAll(sound => sound.Source == audioSource);
            }
        }
    }
}
