// Stand-in for Unity's audio (AudioClip, AudioSource, UnityEngine.Audio.AudioMixer). Nothing is
// heard: a clip has a name and a length, and a source plays it for that long in real (unscaled)
// time, as audio is not slowed by Time.timeScale.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        // Stand-in only: a silent clip of the given length in seconds.
        public static AudioClip Create(string name, float length) { return new AudioClip { name = name, length = length }; }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        private float position;
        private bool playing;
        [System.NonSerialized] private readonly List<float> oneShots = new List<float>();

        public float volume = 1f;
        public bool mute;
        public bool loop;
        public bool playOnAwake = true;

        // Changing the clip stops the one playing.
        public AudioClip clip { get { return m_Clip; } set { if (value != m_Clip) { playing = false; position = 0f; } m_Clip = value; } }
        public bool isPlaying { get { return playing || oneShots.Count > 0; } }
        public float time { get { return position; } set { position = Mathf.Max(0f, value); } }

        // Plays the clip from time (0 after Stop or after the clip ended).
        public void Play()
        {
            if (m_Clip == null) return;
            if (position >= m_Clip.length) position = 0f;
            playing = true;
        }

        public void Stop() { playing = false; position = 0f; oneShots.Clear(); }
        public void Pause() { playing = false; }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { if (clip != null) oneShots.Add(clip.length); }

        void OnEnable() { if (playOnAwake) Play(); }
        void OnDisable() { Stop(); }

        void Update()
        {
            float dt = Time.unscaledDeltaTime;
            for (int i = oneShots.Count - 1; i >= 0; i--)
                if ((oneShots[i] -= dt) <= 0f) oneShots.RemoveAt(i);
            if (!playing || m_Clip == null) return;
            position += dt;
            if (position < m_Clip.length) return;
            if (loop && m_Clip.length > 0f) position %= m_Clip.length;
            else { playing = false; position = 0f; }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
    }
}
