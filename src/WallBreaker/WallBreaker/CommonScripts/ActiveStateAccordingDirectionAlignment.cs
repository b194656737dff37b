/*
 * Each late update, shows or hides a target GameObject depending on whether a local direction of
 * this object points back toward an origin transform; the check is registered with
 * UpdateEventDispatcher only while this component is enabled.
 */
using UnityEngine;

public class ActiveStateAccordingDirectionAlignment : MonoBehaviour_CustomBase
{
	[Tooltip("Direction Origin")]
	public Transform directionOrigin_Transform = null;
	[Tooltip("GameObject to enable/disable")]
	public GameObject gameobjectWithActiveStateToAdapt = null;

	[Tooltip("Local Direction Vector")]
	public Vector3 localDirectionVector = Vector3.forward;
	[Tooltip("Enable (true) or Disable (false) when facing the camera")]
	public bool enableWhenFacing = true;

	//_____________________________________________________
	protected virtual void OnEnable()
	{
		UpdateEventDispatcher.AddLateUpdateDelegate(AdaptActiveStateToDirectionAlignment);
	}

	//_____________________________________________________
	protected virtual void OnDisable()
	{
		UpdateEventDispatcher.RemoveLateUpdateDelegate(AdaptActiveStateToDirectionAlignment);
	}

	//_____________________________________________________
	protected void AdaptActiveStateToDirectionAlignment()
	{
		if (directionOrigin_Transform != null)
		{
			if (gameobjectWithActiveStateToAdapt != null)
			{
				// A negative dot product means the direction points toward the origin: object at
				// (0,0,5), origin at (0,0,0), world direction (0,0,-1) gives -5, so
				// enableWhenFacing applies.
				gameobjectWithActiveStateToAdapt.SetActive(
					Vector3.Dot(_transform.TransformDirection(localDirectionVector), (_transform.position - directionOrigin_Transform.position)) < 0 ? enableWhenFacing : !enableWhenFacing
				);
			}
		}
		else
		{
			// Without an origin the whole object is disabled, which also unregisters this check
			// through OnDisable.
			gameObject.SetActive(false);
		}
	}
}
