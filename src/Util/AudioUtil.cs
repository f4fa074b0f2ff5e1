using UnityEngine;

namespace Util
{
    public static class AudioUtil
    {
        /// <summary>
        /// Plays the clip once on a temporary AudioSource, destroyed when the clip ends.
        /// </summary>
        public static void PlayOnEditor(AudioClip clip)
        {
            if (clip == null)
                return;

            var audioSource = new GameObject("AudioUtil | " + clip.name).AddComponent<AudioSource>();
            audioSource.PlayOneShot(clip);
            Object.Destroy(audioSource.gameObject, clip.length);
        }
    }
}
