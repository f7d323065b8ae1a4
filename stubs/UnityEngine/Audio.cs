// Stand-in for Unity's AudioSource: keeps its clip, volume and whether it plays; plays no sound.
namespace UnityEngine
{
    /// <summary>
    /// Plays a clip: keeps the values set and the playing state, and makes no sound. Its time does not advance.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public float volume = 1f;

        public bool loop;

        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;

        /// <summary>The play position in seconds.</summary>
        public float time;

        private bool m_IsPlaying;
        private bool m_IsPaused;

        public bool isPlaying { get { return m_IsPlaying; } }

        public void Play()
        {
            m_IsPlaying = true;
            m_IsPaused = false;
        }

        public void Stop()
        {
            m_IsPlaying = false;
            m_IsPaused = false;
            time = 0f;
        }

        public void Pause()
        {
            if (!m_IsPlaying)
                return;
            m_IsPlaying = false;
            m_IsPaused = true;
        }

        public void UnPause()
        {
            if (!m_IsPaused)
                return;
            m_IsPlaying = true;
            m_IsPaused = false;
        }

        /// <summary>Plays a clip over the current one: nothing to keep.</summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
        Custom = 2
    }
}
