/*
 * Chooses and plays clips through an AudioSource fetched on first use; with no source, every call
 * does nothing and isPlaying is false.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays on its AudioSource one clip picked at random from its list.
/// </summary>
public class AudioClipRandomPlayer : MonoBehaviour_CustomBase {

	public AudioSource audioSource;
	public List<AudioClip> audioClips;

	protected AudioSource usedAudioSource
	{
		get
		{
			if(audioSource == null)
			{
				audioSource = GetComponent<AudioSource>();
			}
			return audioSource;
		}
	}

	public bool isPlaying
	{
		get
		{
			return usedAudioSource != null && usedAudioSource.isPlaying;
		}
	}

	public void Play()
	{
		if(usedAudioSource == null || audioClips == null || audioClips.Count == 0)
		{
			return;
		}
		// Integer Random.Range excludes the max, giving indices 0 to Count-1; a null entry picked
		// means no sound for this call.
		AudioClip clip = audioClips[Random.Range(0, audioClips.Count)];
		if(clip != null)
		{
			usedAudioSource.clip = clip;
			usedAudioSource.Play();
		}
	}

	public void Stop()
	{
		if(usedAudioSource != null)
		{
			usedAudioSource.Stop();
		}
	}
}
