// Stand-in for the Unity engine: audio (blank named clips; playing is logged, not heard).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public AudioClip() { }

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip(name, (float)lengthSamples / frequency);
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }

        bool _playing;
        bool _paused;
        float _start;
        float _pausedAt;

        static float Now => Time.unscaledTime;
        float Length => clip == null ? 0f : clip.length;

        public bool isPlaying => _playing && !_paused && (loop || Now - _start < Length);

        /// <summary>
        /// This property can only be read here; in Unity, setting AudioSource.time seeks within the
        /// clip.
        /// </summary>
        public float time
        {
            get
            {
                if (!_playing) return 0f;
                var t = _paused ? _pausedAt : Now - _start;
                return loop && Length > 0f ? t % Length : Mathf.Min(t, Length);
            }
        }

        public void Play()
        {
            if (clip == null) return;
            Debug.Log("[sound] play " + clip.name);
            _playing = true;
            _paused = false;
            _start = Now;
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
        }

        public void Pause()
        {
            if (!isPlaying) return;
            _pausedAt = Now - _start;
            _paused = true;
        }

        public void UnPause()
        {
            if (!_paused) return;
            _start = Now - _pausedAt;
            _paused = false;
        }
    }
}
