/*
 * Pooled spawn that grows a disk mesh from size 0 to targetSize over animationDuration after each
 * activation, then disables its own Update.
 */
using UnityEngine;

public class DynamicDiskWithBorderSpawn : PoolableObject {
	
	public DynamicDiskWithBorderMesh dynamicDiskWithBorderMesh;
	public float targetSize = 2f;
	public float animationDuration = 1f;
	
	protected float animationStartTime = -100f;
	
	public override void Init (string __gameObjectReferencedName)
	{
		base.Init (__gameObjectReferencedName);
	}
	
	public override void Activate()
	{
		base.Activate();
		enabled = true;
		animationStartTime = Time.time;
		dynamicDiskWithBorderMesh.SetDiskSize(0f);
	}
	
	public override void Desactivate()
	{
		base.Desactivate();
	}
	
	public void Update()
	{
		float animationAbscisse = Time.time - animationStartTime;
		if(dynamicDiskWithBorderMesh != null)
		{
			if(animationAbscisse < animationDuration && animationDuration > 0f)
			{
				// Linear growth: with targetSize 2 and a 1 s duration, the size is 0.5 at 0.25 s
				// after activation. A zero duration goes straight to targetSize.
				dynamicDiskWithBorderMesh.SetDiskSize(Mathf.Lerp(0f, targetSize, animationAbscisse / animationDuration));
			}
			else
			{
				dynamicDiskWithBorderMesh.SetDiskSize(targetSize);
				enabled = false;
			}
		}
		else
		{
			enabled = false;
		}
	}
}
