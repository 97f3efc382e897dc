// Stand-in for Unity's audio (AudioClip, AudioSource, AudioListener, AudioMixerGroup): play state on the real-time clock, no sound.
namespace UnityEngine
{
    // A named clip; the host may set its length (seconds).
    public sealed class AudioClip : Object
    {
        public AudioClip() { }
        public AudioClip(string name) { this.name = name; }
        public float length { get; set; } = 1f;
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private Audio.AudioMixerGroup m_Output;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        [System.NonSerialized] private bool playing;
        [System.NonSerialized] private float startedAt;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get => m_Output; set => m_Output = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool loop { get => m_Loop; set => m_Loop = value; }

        // Playing from Play until Stop/Pause, or until a non-looping clip's length has passed.
        public bool isPlaying
        {
            get
            {
                if (!playing || m_Clip == null || !isActiveAndEnabled) return false;
                if (!m_Loop && Time.unscaledTime - startedAt >= m_Clip.length / System.Math.Max(System.Math.Abs(m_Pitch), 0.01f)) playing = false;
                return playing;
            }
        }

        public void Play()
        {
            playing = true;
            startedAt = Time.unscaledTime;
        }

        public void Stop() => playing = false;
        public void Pause() => playing = false;
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup() { }
        public AudioMixerGroup(string name) { this.name = name; }
    }
}
