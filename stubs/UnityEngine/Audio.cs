// Stand-in for Unity's AudioSource: keeps its clip, volume and whether it plays; its time runs while it plays; plays no sound.
namespace UnityEngine
{
    /// <summary>
    /// Plays a clip: keeps the values set and the playing state, and makes no sound. Its time runs with Time.time
    /// while it plays; a clip that does not loop ends at its length.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public float volume = 1f;

        public bool loop;

        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;

        private bool m_IsPlaying;
        private bool m_IsPaused;
        private float m_Time;
        private float m_PlayedAt;

        /// <summary>The play position in seconds.</summary>
        public float time
        {
            get { return m_IsPlaying ? (loop ? m_Time + Time.time - m_PlayedAt : Mathf.Min(m_Time + Time.time - m_PlayedAt, Length)) : m_Time; }
            set { m_Time = value; m_PlayedAt = Time.time; }
        }

        public bool isPlaying { get { return m_IsPlaying && (loop || time < Length); } }

        private float Length { get { return clip != null ? clip.length : 0f; } }

        public void Play()
        {
            m_IsPlaying = true;
            m_IsPaused = false;
            time = 0f;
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
            m_Time = time;
            m_IsPlaying = false;
            m_IsPaused = true;
        }

        public void UnPause()
        {
            if (!m_IsPaused)
                return;
            time = m_Time;
            m_IsPlaying = true;
            m_IsPaused = false;
        }

        /// <summary>Plays a clip over the current one: nothing to keep.</summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1
    }
}
