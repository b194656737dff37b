/*
 * Pooled burst of particles spread over several systems. On activation each system is stopped and
 * cleared, and two frames later emits its count from numberOfParticlesInBurst. When no system has
 * live particles left, the object goes back to the pool manager or destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class AutoDestructibleParticleSystemBurst: PoolableObject
{
	public	List<ParticleSystem>	particleSystems;
	public	int[]					numberOfParticlesInBurst;
	
	
	public	void			SetSpeedOfParticles(float particleSpeed)
	{
		for (int ps = 0 ; ps < particleSystems.Count ; ps++)
		{
			ParticleSystem	particleSystem	=	particleSystems[ps];
			particleSystem.startSpeed	=	particleSpeed;
		}
	}
	
	public	void			SetTotalNumberOfParticlesInBurst(int numberOfParticles)
	{
		// Integer division drops the remainder: 10 particles over 3 systems give 3 each, 9 in all.
		// The list must not be empty, since its count is the divisor.
		int	numberPerEmitter	=	numberOfParticles / particleSystems.Count;
		numberOfParticlesInBurst	=	new int[particleSystems.Count];
		for (int ps = 0 ; ps < particleSystems.Count ; ps++)
		{
			numberOfParticlesInBurst[ps]	=	numberPerEmitter;
		}
	}
	public	void			SetNumberOfParticlesInBurstPerEmitter(int numberOfParticles)
	{
		numberOfParticlesInBurst	=	new int[particleSystems.Count];
		for (int ps = 0 ; ps < particleSystems.Count ; ps++)
		{
			numberOfParticlesInBurst[ps]	=	numberOfParticles;
		}
	}
	
	public override void Init(string __gameObjectReferencedName)
	{
		base.Init (__gameObjectReferencedName);
	}
	public override void Activate()
	{
		base.Activate();
		
		StartCoroutine("PlayParticleSystemAndWaitForItsDeath");
	}
	
	public	override	void	Desactivate()
	{
		StopCoroutine("PlayParticleSystemAndWaitForItsDeath");
		
		for (int ps = 0 ; ps < particleSystems.Count ; ps++)
		{
			ParticleSystem	particleSystem	=	particleSystems[ps];
			particleSystem.Stop(true);
		}
		
		base.Desactivate();
	}

	
	
	protected IEnumerator PlayParticleSystemAndWaitForItsDeath()
	{
		// Init in Desactivate method cannot work until the end
		
		for (int ps = 0 ; ps < particleSystems.Count ; ps++)
		{
			ParticleSystem	particleSystem	=	particleSystems[ps];
			particleSystem.Stop(true);
			particleSystem.Clear(true);
		}
		
		yield return null;
		yield return null;
		
		// Bounded by both lengths, so systems beyond the end of the array emit nothing.
		for (int ps = 0 ; ps < particleSystems.Count && ps < numberOfParticlesInBurst.Length ; ps++)
		{
			ParticleSystem	particleSystem	=	particleSystems[ps];
			particleSystem.Emit(numberOfParticlesInBurst[ps]);
		}
		
		// Waits until the last system has finished, not the first.
		while(particleSystems.Any(ps => ps.IsAlive(true)))
		{
			yield return null;
		}
		
		// With no manager, the object deactivates and destroys itself instead of being pooled.
		if (GameObjectPoolManager.manager != null)	// Can be null in some case, after the manager was destroyed for example
		{
			GameObjectPoolManager.manager.DestroyGameObject(this._gameObject);
		}
		else
		{
			Desactivate();
			Destroy(this._gameObject);
		}
	}
}
