/*
 * One named sound entry: a clip plus its loop flag, volume and a pitch. The pitch is either fixed
 * or drawn at random from a range. AudioManager creates and assigns the runtime audioSource for
 * each entry. Play(AudioSource) instead plays the clip as a one-shot on a source the caller
 * supplies, at this entry's volume.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using Util;

namespace AudioSystem
{
    [Serializable]
    public class Audio
    {
        public string name;
        public AudioClip clip;
        public bool loop;

        [NonSerialized, ShowInInspector, HideInEditorMode]
        public AudioSource audioSource;

        [Range(0, 1)] public float volume = 1;

        /// <summary>
        /// Evaluated on every read. It returns m_constantPitch when useContantPitch is set;
        /// otherwise it draws a new random value between the range's x and y, so two reads can
        /// differ.
        /// </summary>
        public float pitch
        {
            get
            {
                if (useContantPitch)
                    return m_constantPitch;
                return UnityEngine.Random.Range(m_randPitchRange.x, m_randPitchRange.y);
            }
        }
        
        [SerializeField] private bool useContantPitch = true;
        
        [Range(-3, 3)]
        [ShowIf("useContantPitch")]
        [LabelText("Pitch")]
        [SerializeField] private float m_constantPitch = 1;
        
        [MinMaxSlider(-3, 3, true)]
        [HideIf("useContantPitch")]
        [LabelText("Pitch")]
        [SerializeField]
        private Vector2 m_randPitchRange = new Vector2(0.5f, 1f);

        /// <summary>
        /// Inspector button. It does nothing when there is no clip, or before AudioManager has
        /// assigned a runtime source.
        /// </summary>
        [Button]
        private void Play()
        {
            if (clip == null)
                return;
            
            if (audioSource != null)
                audioSource.Play();
        }

        public void Play(AudioSource audioSource)
        {
            audioSource.PlayOneShot(clip, volume);
        }

        /// <summary>
        /// Lets an entry be passed wherever an AudioClip is expected. A null entry throws here
        /// because clip is read directly.
        /// </summary>
        public static implicit operator AudioClip(Audio audio) => audio.clip;
    }
}
