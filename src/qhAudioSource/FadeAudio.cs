using System.Collections;
using UnityEngine;

namespace qhAudioSource
{
    public class FadeAudio
    {
        /// <summary>
        /// Plays the source from silence and raises its volume to targetVolume over fadeTime seconds.
        /// </summary>
        public static IEnumerator FadeIn(AudioSource audioSource, float fadeTime, float targetVolume)
        {
            audioSource.volume = 0f;
            audioSource.Play();
            while (audioSource.volume < targetVolume)
            {
                audioSource.volume = Mathf.Min(targetVolume, audioSource.volume + targetVolume * Time.deltaTime / fadeTime);
                yield return null;
            }
        }
    }
}
