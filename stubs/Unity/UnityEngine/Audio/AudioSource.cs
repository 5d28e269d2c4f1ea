// Stand-in for UnityEngine.AudioSource, AudioClip and AudioListener (Unity engine): playback prints a [sound] line and lasts the clip's length.
using System;
using System.Diagnostics;
using System.Globalization;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private AudioClip()
        {
        }

        public float length { get; private set; }

        // HOST: a silent clip with a name and a length in seconds.
        public static AudioClip Create(string name, float lengthSeconds)
        {
            return new AudioClip { name = name, length = lengthSeconds };
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public sealed class AudioSource : Behaviour
    {
        private static readonly Stopwatch Clock = Stopwatch.StartNew();

        [SerializeField] private AudioClip _clip;
        [SerializeField] private float _volume = 1f;
        [SerializeField] private bool _loop;
        private bool _playing;
        private double _endTime;

        public AudioClip clip
        {
            get => _clip;
            set => _clip = value;
        }

        public float volume
        {
            get => _volume;
            set => _volume = Math.Clamp(value, 0f, 1f);
        }

        public bool loop
        {
            get => _loop;
            set => _loop = value;
        }

        public bool isPlaying => _playing && enabled && gameObject.activeInHierarchy
            && (_loop || Clock.Elapsed.TotalSeconds < _endTime);

        public void Play()
        {
            _playing = _clip != null;
            if (!_playing)
            {
                return;
            }

            _endTime = Clock.Elapsed.TotalSeconds + _clip.length;
            Console.WriteLine($"[sound] {_clip.name} volume {_volume.ToString("0.##", CultureInfo.InvariantCulture)}");
        }

        public void Stop()
        {
            _playing = false;
        }
    }
}
