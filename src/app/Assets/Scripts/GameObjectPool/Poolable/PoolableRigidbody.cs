/*
 * Pooled object with a Rigidbody that is put to sleep on activation and on return. A coroutine
 * wakes it one frame after activation, and Desactivate cancels that coroutine.
 */
using UnityEngine;
using System.Collections;

public class PoolableRigidbody : PoolableObject
{
	public	override	void	Init(string __gameObjectReferencedName)
	{
		base.Init(__gameObjectReferencedName);
		if (_rigidbody == null)
		{
			Debug.LogError("PoolableObject(" + GetType().ToString() + ") " + name + " has no Rigidbody");
		}
	}
	
	public	override	void	Activate()
	{
		base.Activate();
		if (_rigidbody != null)
		{
			_rigidbody.Sleep();
			// Started by name so that StopCoroutine with the same string can cancel it.
			StartCoroutine("WakeRigidbodyUp_Coroutine");
		}
	}
	public	override	void	Desactivate()
	{
		if (_rigidbody != null)
		{
			_rigidbody.Sleep();
			StopCoroutine("WakeRigidbodyUp_Coroutine");
		}

		base.Desactivate();

		
	}
	
	
	
	
	
	
	protected	IEnumerator	WakeRigidbodyUp_Coroutine()
	{
		yield return null;
		_rigidbody.WakeUp();
	}
}
