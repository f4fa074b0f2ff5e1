// Stand-in for Unity's UnityEngine.AudioClip, AudioSource and AudioListener (see README): no sound; playback position and isPlaying follow the virtual clock.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        private AudioClip()
        {
        }

        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float) samples / frequency : 0f;

        /// <summary>
        /// channels and stream are ignored, so this clip keeps no channel count, which Unity's
        /// AudioClip exposes.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_PlayOnAwake = true;

        [NonSerialized] private bool playing;
        [NonSerialized] private float oneShotLeft;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Math.Clamp(value, 0f, 1f); }
        public float pitch { get => m_Pitch; set => m_Pitch = Math.Clamp(value, -3f, 3f); }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public float time { get; set; }
        public bool isPlaying => playing || oneShotLeft > 0;

        public void Play()
        {
            if (m_Clip == null)
            {
                return;
            }
            playing = true;
            time = 0;
        }

        public void Stop()
        {
            playing = false;
            oneShotLeft = 0;
            time = 0;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null && pitch != 0)
            {
                oneShotLeft = Math.Max(oneShotLeft, clip.length / Math.Abs(pitch));
            }
        }

        private void OnEnable()
        {
            if (m_PlayOnAwake)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            Stop();
        }

        /// <summary>
        /// Unity plays audio outside the script update loop; here playback advances only when the
        /// host calls this Update once per frame step, by the unscaled frame length times the
        /// absolute pitch.
        /// </summary>
        private void Update()
        {
            var deltaTime = Time.unscaledDeltaTime;
            oneShotLeft -= deltaTime;
            if (!playing)
            {
                return;
            }
            time += deltaTime * Math.Abs(pitch);
            var length = m_Clip == null ? 0f : m_Clip.length;
            if (time < length)
            {
                return;
            }
            if (m_Loop && length > 0)
            {
                time %= length;
            }
            else if (!m_Loop)
            {
                Stop();
            }
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
