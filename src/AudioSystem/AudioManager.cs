/*
 * Scene-wide audio registry, reached through the static instance field that Awake sets. Awake
 * gives each entry in audios its own child GameObject with an AudioSource, copies the entry's
 * settings onto it and stores it on the entry. Play and GetAudioSource depend on that step, so
 * they only work after Awake. Lookups are linear scans by exact name that return the first match.
 * The nullable getters log an error on a miss, while GetAudioGroupOrEmpty quietly hands back a new
 * group.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UniRx.Triggers;
using UnityEngine;
using Random = UnityEngine.Random;

namespace AudioSystem
{
	public class AudioManager : MonoBehaviour
	{

		[ListDrawerSettings(Expanded = false)] [Obsolete]
		public Audio[] audios;
		
		public AudioGroup[] audioGroups;

		public static AudioManager instance;
		
		void Awake()
		{
			// A later AudioManager's Awake overwrites this, so the most recent one wins.
			instance = this;
			foreach (var audio in audios)
			{
				var audioSource = new GameObject($"{audio.name} / Audio Source").AddComponent<AudioSource>();
				audioSource.transform.SetParent(transform);
				audio.audioSource = audioSource;

				// Values are copied once, so later edits to the entry's clip, loop or volume do
				// not reach the source.
				audioSource.clip = audio.clip;
				audioSource.loop = audio.loop;
				audioSource.volume = audio.volume;
			}
		}

		public void Play(string audioName)
		{
			var audio = GetAudio(audioName);
			if (audio != null)
				audio.audioSource.Play();
		}

		public void PlayGroup(string groupName)
		{
			var findGroup = GetAudioGroup(groupName);
			if(findGroup != null)
				findGroup.Play();
		}
		
		[CanBeNull]
		public AudioClip GetAudioClip(string clipName)
		{
			for (var i = 0; i < audios.Length; i++)
			{
				if (string.Equals(audios[i].name, clipName))
					return audios[i].clip;
			}
			
			// Falls back to groups and returns the first non-null clip of the first group with
			// that name. A matching group with no clip logs an error, and the search moves on to
			// later groups.
			for (var i = 0; i < audioGroups.Length; i++)
			{
				if (audioGroups[i].name == clipName)
				{
					var audio = audioGroups[i].audios.FirstOrDefault(c => c.clip != null);
					if (audio != null)
						return audio.clip;
					
					Debug.LogErrorFormat("AudioGroup com nome \"{0}\" encontado, mas não há clips na lista ou todos estão vazios", clipName);
				}
			}

			// Also reached after a matching group had no clips, so that case logs two errors.
			Debug.LogErrorFormat("Audio \"{0}\" não foi encontrado", clipName);
			return null;
		}

		[CanBeNull]
		public Audio GetAudio(string audioName)
		{
			for (var i = 0; i < audios.Length; i++)
			{
				if (string.Equals(audios[i].name, audioName))
					return audios[i];
			}
			
			Debug.LogErrorFormat("Audio {0} não existe na lista", audioName);
			return null;
		}

		[CanBeNull]
		public AudioGroup GetAudioGroup(string groupName)
		{
			for (var i = 0; i < audioGroups.Length; i++)
			{
				if (string.Equals(audioGroups[i].name, groupName))
					return audioGroups[i];
			}
			
			Debug.LogErrorFormat("AudioGroup {0} não existe na lista", groupName);
			return null;
		}

		public AudioGroup GetAudioGroupOrEmpty(string groupName)
		{
			for (var i = 0; i < audioGroups.Length; i++)
			{
				if (string.Equals(audioGroups[i].name, groupName))
					return audioGroups[i];
			}
			// The new group is not stored in audioGroups; every miss returns a separate throwaway
			// instance.
			return new AudioGroup();
		}

		[CanBeNull]
		public AudioSource GetAudioSource(string audioName)
		{
			var audio = GetAudio(audioName);
			return audio != null ? audio.audioSource : null;
		}
	}
}
