/*
 * Particle effect that returns itself to its pool when done. It inherits the play-and-wait cycle
 * and adds a setter for one value of its ParticleCustomSystem.
 */
using UnityEngine;




public class AutoDestructibleParticleCustomSystem: AutoDestructibleParticleSystem
{
	public	ParticleCustomSystem	particleCustomSystem;
	
	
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
		_particleSystem.Stop(true);

		base.Desactivate();
	}

	public	void		SetParticleShapeScale(float scale)
	{
		particleCustomSystem.coord1.constant1	=	scale;
	}
}
