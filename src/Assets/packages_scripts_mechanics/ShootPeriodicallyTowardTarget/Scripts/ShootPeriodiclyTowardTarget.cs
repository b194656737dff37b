/*
 * Spawns a pooled bullet at this position, aimed at the target, once per shootPeriod; without a
 * target the component removes itself at Start.
 */
using UnityEngine;

public class ShootPeriodiclyTowardTarget : MonoBehaviour_CustomBase {
	
	public Transform target;
	public string poolableBulletID;
	
	public float shootPeriod = 1f;
	
	/// <summary>
	/// Starting far in the past makes the first Update fire at once.
	/// </summary>
	protected float nextShootTime = -100f;

	private void Start()
	{
		if(target == null)
		{
			Debug.LogError("No Target");
			Destroy(this);
			return;
		}
	}
	
	private void Update()
	{
		if(nextShootTime < Time.time)
		{
			GameObjectPoolManager.manager.CreateNewInstanceOf(poolableBulletID, _transform.position, Quaternion.LookRotation(target.position - _transform.position).eulerAngles);
			nextShootTime = Time.time + shootPeriod;
		}
	}
}
