/*
 * Pooled object that plays its sounds on activation, if sounds are enabled in options, and returns
 * itself to the pool once every sound has stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AutodestructibleWithSounds : PoolableObject {
	
	public List<AudioClipRandomPlayer> audioClipRandomPlayers;
	
	public override void Init (string __gameObjectReferencedName)
	{
		base.Init (__gameObjectReferencedName);
	}
	
	public override void Activate()
	{
		base.Activate();
		if(OptionsManager.manager.isSoundsOn)
		{
			for(int i = 0; i < audioClipRandomPlayers.Count; i++)
			{
				AudioClipRandomPlayer player = audioClipRandomPlayers[i];
				player.Play();
			}
		}
		// The coroutine runs up to its first yield inside this call, so if no player is playing,
		// for example with sounds off or an empty list, the object returns to the pool during
		// Activate itself.
		StartCoroutine("PlaySoundsAndWaitForItsDeath");
	}

	public override void Desactivate()
	{
		StopCoroutine("PlaySoundsAndWaitForItsDeath");
		for(int i = 0; i < audioClipRandomPlayers.Count; i++)
		{
			AudioClipRandomPlayer player = audioClipRandomPlayers[i];
			player.Stop();
		}
		base.Desactivate();
	}

	protected IEnumerator PlaySoundsAndWaitForItsDeath()
	{
		for(int audioClipRandomPlayerIndex = 0; audioClipRandomPlayerIndex < audioClipRandomPlayers.Count; audioClipRandomPlayerIndex++)
		{
			AudioClipRandomPlayer acrp = audioClipRandomPlayers[audioClipRandomPlayerIndex];
			while(acrp.isPlaying)
			{
				yield return null;
			}
		}
		GameObjectPoolManager.manager.DestroyGameObject(_gameObject);
	}
}
