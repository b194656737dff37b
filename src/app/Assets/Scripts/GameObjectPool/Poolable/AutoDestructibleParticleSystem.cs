/*
 * Pooled particle effect. Activating it restarts the particle system; once nothing is alive, the
 * object goes back to the pool manager, or destroys itself when no manager exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(ParticleSystem))]
public class AutoDestructibleParticleSystem : PoolableObject
{
	public override void Init(string __gameObjectReferencedName)
	{
		base.Init (__gameObjectReferencedName);
	}
	public override void Activate()
	{
		base.Activate();
		
		// Started after base.Activate has enabled the GameObject, because Unity cannot start a
		// coroutine on an inactive one. Starting it by name lets Desactivate stop it with the same
		// string.
		StartCoroutine("PlayParticleSystemAndWaitForItsDeath");
	}
	
	public	override	void	Desactivate()
	{
		StopCoroutine("PlayParticleSystemAndWaitForItsDeath");
		_particleSystem.Stop(true);

		base.Desactivate();
	}

	
	
	
	
	
	protected IEnumerator PlayParticleSystemAndWaitForItsDeath()
	{
		// Init in Desactivate method cannot work until the end
		_particleSystem.Stop(true);
		_particleSystem.Clear(true);
		
		yield return null;
		yield return null;
		
		_particleSystem.Simulate(0.005f, true, true);
		_particleSystem.Play(true);

		while(_particleSystem.IsAlive(true))
		{
			yield return null;
		}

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
