/*
 * Wraps the AudioSource on the same GameObject and exposes it to other code through the static
 * _instance, which Awake sets. Play, Stop and PauseUnFade act at once. PlayFadeIn, both Pause
 * overloads and both UnPause overloads change the volume gradually through coroutines. Each of
 * them stops the fade held in the fade field before starting its own. One-shot clips, whether
 * immediate or delayed, play on the same source without replacing its clip.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class MusicControl : MonoBehaviour
{
	/// <summary>
	/// Awake assigns this field, so with several instances the one that awoke last is kept.
	/// </summary>
	public static MusicControl _instance;
    public bool isPlaying
    {
        get
        {
	        return _audioSource.isPlaying;
        }
    }
    public float volume
    {
        get
        {
	        return _audioSource.volume;
        }
        set
        {
	        _audioSource.volume = value;
        }
    }
   	private AudioSource _audioSource;
	public AudioClip clip
	{
		get
		{
			return _audioSource.clip;
		}
		set
		{
			_audioSource.clip = value;
			// Reads back through the getter, so mainBGM receives the clip that was just assigned.
			mainBGM = clip;
		}
	}
	private AudioClip mainBGM;
	// The fade now running; a new fade stops it, so two never pull the volume against each other.
	private Coroutine fade;


	private void Awake()
	{
		_instance = this;
		_audioSource = GetComponent<AudioSource>();
		// Keeps whatever clip the source already has, such as one set in the inspector, as the
		// main background clip.
		mainBGM = _audioSource.clip;
	}

	//立即播放
	public void Play()
	{
		_audioSource.Play();
	}
	//淡入播放
	public void PlayFadeIn()
	{
		_audioSource.Play();
		if (fade != null) StopCoroutine(fade);
		// Starts the fade after Play, so the sound begins at once and rises from silence to 0.7
		// over 2 seconds.
		fade = StartCoroutine(FadeIn(_audioSource, 2,0.7f));
	}
	//停止
	public void Stop()
	{
		_audioSource.Stop();
	}
	//淡出暂停（渐变）
	public void Pause()
	{
		if (fade != null) StopCoroutine(fade);
		fade = StartCoroutine(FadeOut(_audioSource, 2, 0));
	}
	//暂停（立即）
	public void PauseUnFade()
	{
		_audioSource.Pause();
	}
	/// <summary>
	/// Works like Pause() but takes the duration and end volume from the caller.
	/// </summary>
	public void Pause(float fadeTime , float finalVolume)
	{
		if (fade != null) StopCoroutine(fade);
		fade = StartCoroutine(FadeOut(_audioSource, fadeTime, finalVolume));
	}
	//继续播放（带渐变）
	public void UnPause()
	{
		if (fade != null) StopCoroutine(fade);
		fade = StartCoroutine(FadeIn(_audioSource, 2, 0.7f));
		
	}
	public void UnPause(float fadeTime, float finalVolume)
	{
		if (fade != null) StopCoroutine(fade);
		fade = StartCoroutine(FadeIn(_audioSource, fadeTime, finalVolume));
	}
	//播放一次
	public void PlayClip(AudioClip clip)
	{
		// Plays over the current clip without replacing it, so the clip property and mainBGM stay
		// as they are.
		_audioSource.PlayOneShot(clip);
	}
	public void PlayClip(AudioClip clip, float volume)
	{
		_audioSource.PlayOneShot(clip, volume);
	}
	
	public void PlayClipDelayed(AudioClip clip, float waitTime)
	{
		// This coroutine is not stored in fade, so starting or stopping fades never cancels a
		// pending delayed clip.
		StartCoroutine(PlayDelayed(clip, waitTime));
	}


	/// <summary>
	/// Always starts from 0, whatever the current volume is. Each frame adds
	/// FinalVolume*deltaTime/FadeTime, so the target is reached after about FadeTime seconds: with
	/// 0.7 over 2 s at 60 fps, each step is about 0.0058 and takes about 120 frames. With FadeTime
	/// 0 the step is infinite and the loop ends after one frame.
	/// </summary>
	IEnumerator FadeIn(AudioSource audioSource, float FadeTime, float FinalVolume)
	{
		float adjustedVolume = 0.0f;
		audioSource.volume = adjustedVolume;

		do
		{
			adjustedVolume += FinalVolume * Time.deltaTime / FadeTime;
			audioSource.volume = adjustedVolume;
			yield return null;
		}
		while (adjustedVolume < FinalVolume);

		// The last step can pass the target, so the volume is set to FinalVolume exactly at the
		// end.
		audioSource.volume = FinalVolume;
	}

	/// <summary>
	/// Steps are scaled to the start volume, so falling all the way to 0 takes about FadeTime
	/// seconds. From 0.7 over 2 s the volume drops 0.35 per second, and stopping at 0.2 takes about
	/// 1.43 s. The do-while runs at least one step even when the volume already starts at or below
	/// FinalVolume.
	/// </summary>
	IEnumerator FadeOut(AudioSource audioSource, float FadeTime, float FinalVolume)
	{
		float startVolume = audioSource.volume;
		audioSource.volume = startVolume;

		do
		{
			audioSource.volume -= startVolume * Time.deltaTime / FadeTime;
			yield return null;
		}
		while (audioSource.volume > FinalVolume);

		// Snaps to FinalVolume, which also raises the volume to it if it started below that value.
		audioSource.volume = FinalVolume;
	}

	IEnumerator PlayDelayed(AudioClip clip, float waitTime)
	{
		// WaitForSeconds counts scaled time, so Time.timeScale changes the delay.
		yield return new WaitForSeconds(waitTime);
		_audioSource.PlayOneShot(clip);
	}
}
