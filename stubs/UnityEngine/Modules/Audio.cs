// Stand-in for Unity's audio (AudioSource, AudioClip, the audio filters): not Unity's code; only the members the game calls. No sound: a source's play time runs through its clip's length.

namespace UnityEngine
{
    public enum AudioReverbPreset
    {
        User = 27
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        bool m_Paused;

        static AudioSource()
        {
            EngineLoop.UpdateHooks.Add(StepAll);
        }

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float time { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null && isActiveAndEnabled;
            if (!m_Paused)
            {
                time = 0f;
            }
            m_Paused = false;
        }

        // Sound output only: a one-shot leaves the source's own clip and play state alone.
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
        }

        public void Pause()
        {
            m_Paused = isPlaying;
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = m_Paused = false;
            time = 0f;
        }

        static void StepAll()
        {
            foreach (Object o in EngineLoop.LiveObjects(typeof(AudioSource)))
            {
                if (!(o is AudioSource s) || !s.isPlaying)
                {
                    continue;
                }
                if (!s.isActiveAndEnabled || s.clip == null)
                {
                    s.Stop();
                    continue;
                }
                // Play time advances by the frame's Time.deltaTime times pitch, unlike Unity,
                // whose playback follows the audio output clock rather than the frame step.
                s.time += Time.deltaTime * s.pitch;
                if (s.time >= s.clip.length)
                {
                    if (s.loop && s.clip.length > 0f)
                    {
                        s.time %= s.clip.length;
                    }
                    else
                    {
                        s.Stop();
                    }
                }
            }
        }
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
    }

    public class AudioHighPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
    }

    public class AudioChorusFilter : Behaviour
    {
    }

    public class AudioReverbFilter : Behaviour
    {
        public AudioReverbPreset reverbPreset { get; set; } = AudioReverbPreset.User;
        public float dryLevel { get; set; }
        public float room { get; set; } = -1000f;
        public float roomHF { get; set; } = -100f;
        public float roomLF { get; set; }
        public float reverbLevel { get; set; } = -2000f;
    }
}
