/*
 * Plays a list of Audio entries through one AudioSource. Each call uses the entry at
 * currentAudioIndex and then moves that index on according to sequenceType. In play mode the
 * source is created on its own GameObject the first time it is needed, and it can keep its pitch
 * matched to Time.timeScale every frame. Outside play mode, clips go to AudioUtil.PlayOnEditor
 * instead. The implicit AudioClip conversion shares the same index, so both playing and converting
 * advance one sequence.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Util;
using Debug = UnityEngine.Debug;
using Ex = System.Exception;
using Mono = UnityEngine.MonoBehaviour;
using Unit = UniRx.Unit;
using Random = UnityEngine.Random;

namespace AudioSystem
{
    [Serializable]
    public class AudioGroup
    {
        public string name;

        [SerializeField] private bool debugLog;

        [ListDrawerSettings(Expanded = false)]
        public Audio[] audios;

        public bool syncPitchWithTimeScale;

        [SerializeField] private AudioSource m_audioSource;

        public int currentAudioIndex;

        public SequenceType sequenceType = SequenceType.Sequencial;

        [CanBeNull] public Audio current => audios == null || audios.Length == 0 ? null : audios[currentAudioIndex];

        public bool isPlaying => audioSource != null && audioSource.isPlaying;

        public AudioSource audioSource
        {
            get
            {
                if (m_audioSource != null)
                    return m_audioSource;
                // The source is created on first access, so any read of this getter can add a
                // GameObject to the scene, including a read of isPlaying.
                CreateAudioSource();
                return m_audioSource;
            }
            set { m_audioSource = value; }
        }

        [Button]
        public void Play()
        {
            if (audios == null || audios.Length == 0)
                return;

            if (m_audioSource == null && Application.isPlaying)
                CreateAudioSource();

            Play(audios[currentAudioIndex]);
            // The index moves on after playing, so afterwards current names the entry the next
            // Play will use.
            Next();
        }

        public void Stop()
        {
            try
            {
                // Uses the field rather than the property, so stopping never creates a source.
                if (m_audioSource != null)
                    m_audioSource.Stop();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private void Play(Audio audio)
        {
            if (Application.isPlaying)
            {
                audioSource.Stop();
                audioSource.clip = audio.clip;
                audioSource.volume = audio.volume;
                audioSource.pitch = audio.pitch;
                audioSource.loop = audio.loop;
                audioSource.Play();
            }
            else
            {
                AudioUtil.PlayOnEditor(audio.clip);
            }

            if (debugLog)
                Debug.LogFormat("AudioGroup {0} Played", audio.name);
        }

        private void Next()
        {
            switch (sequenceType)
            {
                case SequenceType.None:
                    break;
                case SequenceType.Sequencial:
                    // Wraps to the start: with three audios, index 2 becomes 3, which is not below
                    // Length, so it resets to 0.
                    if (++currentAudioIndex >= audios.Length)
                        currentAudioIndex = 0;
                    break;
                case SequenceType.Random:
                    // The integer overload excludes its upper bound, giving 0 to Length - 1, and
                    // the same entry can be picked twice in a row.
                    currentAudioIndex = Random.Range(0, audios.Length);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void CreateAudioSource()
        {
            var audioSourceName = "Audio Group";

            if (!string.IsNullOrEmpty(name))
                audioSourceName += " | " + name;

            m_audioSource = new GameObject(audioSourceName).AddComponent<AudioSource>();
            // While syncPitchWithTimeScale is set, each frame overwrites pitch with Time.timeScale
            // and replaces the Audio's own pitch (a timeScale of 0.5 gives a pitch of 0.5). AddTo
            // ends the subscription when the source is destroyed.
            m_audioSource.UpdateAsObservable()
                .Where(_ => syncPitchWithTimeScale)
                .Subscribe(_ => m_audioSource.pitch = Time.timeScale)
                .AddTo(m_audioSource);
        }

        public static implicit operator AudioClip(AudioGroup audioGroup)
        {
            // Converting has a side effect: it advances the sequence, so two conversions in a row
            // yield successive clips.
            var current = audioGroup.audios[audioGroup.currentAudioIndex];
            audioGroup.Next();
            return current.clip;
        }

        public enum SequenceType
        {
            None,
            Sequencial,
            Random
        }
    }
}
