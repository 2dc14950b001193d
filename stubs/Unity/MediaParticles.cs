// Stand-in for UnityEngine.ParticleSystem: nothing is emitted; after Play (or on activation when it
// plays on awake) the system is alive and playing for its duration (settable by the scene) in
// scaled time.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public float duration = 1f;
        public bool playOnAwake = true;
        private bool playing;
        private float startTime;

        public bool isPlaying { get { return playing && Time.time - startTime < duration; } }

        public void Play() { playing = true; startTime = Time.time; }
        public void Stop() { playing = false; }
        public void Clear() { playing = false; }

        public bool IsAlive(bool withChildren = true)
        {
            if (isPlaying) return true;
            if (withChildren)
                foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>())
                    if (p != this && p.isPlaying) return true;
            return false;
        }

        void OnEnable() { if (playOnAwake) Play(); }
        void OnDisable() { playing = false; }
    }
}
