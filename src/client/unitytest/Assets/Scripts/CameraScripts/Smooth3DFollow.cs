/*
 * Each LateUpdate, eases this object's x toward the target's x, copies the target's y outright and
 * keeps its own z, doing nothing while no target is set.
 */
using UnityEngine;
 
public class Smooth3DFollow : MonoBehaviour 
{
	public Transform target;
	
	private Transform _transform;
 
	public float positionDamping = 2.0f;
	public float rotationDamping = 3.0f;
 
	void Awake () 
	{
		// Caches the Transform once so the per-frame code reuses it.
		_transform = transform;
	}
 
	void LateUpdate () 
	{
		if (!target)
			return;
		
		float wantedRotationAngle = target.eulerAngles.y;
		float currentRotationAngle = _transform.eulerAngles.y;
		currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, rotationDamping*Time.deltaTime);
 
		// The lerp factor is positionDamping*deltaTime: at 2.0 and 0.016 s the object closes about
		// 3% of the x gap per frame, so a faster frame rate gives smaller steps.
		_transform.position = new Vector3(Mathf.Lerp(_transform.position.x, target.position.x, positionDamping*Time.deltaTime), target.position.y, _transform.position.z);
	}
}
