/*
 * Pooled one-shot effect that starts its sounds on activation, if sounds are enabled in options.
 * It also starts a coroutine that restarts every listed particle system and waits until all
 * particles and then all sounds have finished. The coroutine then hands the object back to the
 * pool, or destroys it when no pool manager exists. Deactivation stops the coroutine, the
 * particles and the sounds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AutodestructibleParticleSystemsWithSounds : PoolableObject {
	
	public List<ParticleSystem> particleSystems;
	public List<AudioClipRandomPlayer> audioClipRandomPlayers;

	public bool simulateParticlesBeforePlay = true;
	public bool withChildren = true;
	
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
		StartCoroutine("PlayParticleSystemAndWaitForItsDeath");
	}
	
	public override void Desactivate()
	{
		// Stopping by name reaches the coroutine only because Activate started it by name.
		StopCoroutine("PlayParticleSystemAndWaitForItsDeath");
		for(int i = 0; i < particleSystems.Count; i++)
		{
			ParticleSystem ps = particleSystems[i];
			
			ps.Stop(withChildren);
			ps.Clear(withChildren);
		}
		for(int i = 0; i < audioClipRandomPlayers.Count; i++)
		{
			AudioClipRandomPlayer player = audioClipRandomPlayers[i];
			player.Stop();
		}
		base.Desactivate();
	}

	protected IEnumerator PlayParticleSystemAndWaitForItsDeath()
	{
		for(int particleSystemIndex = 0; particleSystemIndex < particleSystems.Count; particleSystemIndex++)
		{
			ParticleSystem ps = particleSystems[particleSystemIndex];   
			
			ps.Stop(withChildren);
			ps.Clear(withChildren);
			
			ps.time = 0f;
		}

		yield return null;

		yield return null;
		
		for(int particleSystemIndex = 0; particleSystemIndex < particleSystems.Count; particleSystemIndex++)
		{
			ParticleSystem ps = particleSystems[particleSystemIndex];   
			
			if(simulateParticlesBeforePlay)
			{
				ps.Simulate(0.005f, withChildren, true);
			}
			
			ps.Play(withChildren);
		}

		yield return null;
		
		yield return null;

		for(int particleSystemIndex = 0; particleSystemIndex < particleSystems.Count; particleSystemIndex++)
		{
			ParticleSystem ps = particleSystems[particleSystemIndex];        	
			// Systems are awaited one after another, so the wait ends once the longest-lived one
			// has stopped; the sounds are then awaited the same way.
			while(ps.IsAlive(withChildren))
			{
				yield return null;
			}
		}
		
		for(int audioClipRandomPlayerIndex = 0; audioClipRandomPlayerIndex < audioClipRandomPlayers.Count; audioClipRandomPlayerIndex++)
		{
			AudioClipRandomPlayer acrp = audioClipRandomPlayers[audioClipRandomPlayerIndex];
			while(acrp.isPlaying)
			{
				yield return null;
			}
		}
		
		// Without a pool manager it deactivates itself first, so the systems and sounds stop
		// before the object is destroyed.
		if(GameObjectPoolManager.manager != null)
		{
			GameObjectPoolManager.manager.DestroyGameObject(_gameObject);
		}
		else
		{
			Desactivate();
			Destroy(_gameObject);
		}
	}
}
