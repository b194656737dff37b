/*
 * Skeleton subclass whose overrides only call the base steps, ready to be extended.
 */
using UnityEngine;

public class PoolableObject_Template : PoolableObject 
{
	public	override	void	Init(string __gameObjectReferencedName)
	{
		base.Init(__gameObjectReferencedName);
	}
	
	public	override	void	Activate()
	{
		base.Activate();
	}
	
	public	override	void	Desactivate()
	{
		base.Desactivate();
	}
}
