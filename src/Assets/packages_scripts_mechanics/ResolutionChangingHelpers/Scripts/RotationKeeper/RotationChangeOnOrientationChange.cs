/*
 * Rotates a chosen transform to a preset local rotation for each device orientation whose flag is
 * enabled. It checks Input.deviceOrientation on every update delivered by UpdateEventDispatcher
 * while the component is enabled. Orientations without their flag leave both the rotation and the
 * remembered orientation untouched. For the first updates after enabling, it reapplies the
 * rotation each update regardless of changes.
 */
using UnityEngine;

public class RotationChangeOnOrientationChange : MonoBehaviour_CustomBase {
	
	protected int updatesSinceEnable = 0;
	
	public Transform transformToChange;
	
	protected DeviceOrientation lastDeviceOrientationDetected;
	protected DeviceOrientation lastDeviceOrientationUsed;
	
	public bool useOrientation_Unknown = false;
	public bool useOrientation_FaceUp = false;
	public bool useOrientation_FaceDown = false;
	public bool useOrientation_LandscapeLeft = false;
	public bool useOrientation_LandscapeRight = false;
	public bool useOrientation_Portrait = false;
	public bool useOrientation_PortraitUpsideDown = false;
	
	public Vector3 localEulerAngles_Unknown = Vector3.zero;
	public Vector3 localEulerAngles_FaceUp = Vector3.zero;
	public Vector3 localEulerAngles_FaceDown = Vector3.zero;
	public Vector3 localEulerAngles_LandscapeLeft = Vector3.zero;
	public Vector3 localEulerAngles_LandscapeRight = Vector3.zero;
	public Vector3 localEulerAngles_Portrait = Vector3.zero;
	public Vector3 localEulerAngles_PortraitUpsideDown = Vector3.zero;
	
	protected void OnEnable() 
	{			
		AdaptRotation();
		// This call bumps updatesSinceEnable, which is reset to 0 just below, so dispatched
		// updates numbered 1 to 9 all take the reapply branch.
		UpdateRotation();

		UpdateEventDispatcher.AddUpdateDelegate(UpdateRotation);
		
		updatesSinceEnable = 0;
	}

	protected void OnDisable() 
	{
		UpdateEventDispatcher.RemoveUpdateDelegate(UpdateRotation);
	}
	
	
	protected void UpdateRotation()
	{
		updatesSinceEnable ++;
		
		// Reacts only when the orientation differs from both the last one seen and the last one
		// applied, so returning to the orientation already in use does not rotate again.
		if(Input.deviceOrientation != lastDeviceOrientationDetected && Input.deviceOrientation != lastDeviceOrientationUsed)
		{
			lastDeviceOrientationDetected = Input.deviceOrientation;
			AdaptRotation();
		}
		else if(updatesSinceEnable > 0 && updatesSinceEnable < 10)
		{
			AdaptRotation();
		}
	}
	
	private void ChangeEulerAngles(bool shouldChange, Vector3 newLocalEulerAngles)
	{
		if(shouldChange && transformToChange != null)
		{
			transformToChange.localEulerAngles = newLocalEulerAngles;
			// Recorded only when a rotation is applied, so an orientation with its flag off, or no
			// transform set, does not count as used.
			lastDeviceOrientationUsed = Input.deviceOrientation;
		}
	}

	public void AdaptRotation()
	{
		switch(Input.deviceOrientation)
		{
		case DeviceOrientation.Unknown:
			ChangeEulerAngles(useOrientation_Unknown, localEulerAngles_Unknown);
			break;
		case DeviceOrientation.FaceUp:
			ChangeEulerAngles(useOrientation_FaceUp, localEulerAngles_FaceUp);
			break;
		case DeviceOrientation.FaceDown:
			ChangeEulerAngles(useOrientation_FaceDown, localEulerAngles_FaceDown);
			break;
		case DeviceOrientation.LandscapeLeft:
			ChangeEulerAngles(useOrientation_LandscapeLeft, localEulerAngles_LandscapeLeft);
			break;
		case DeviceOrientation.LandscapeRight:
			ChangeEulerAngles(useOrientation_LandscapeRight, localEulerAngles_LandscapeRight);
			break;
		case DeviceOrientation.Portrait:
			ChangeEulerAngles(useOrientation_Portrait, localEulerAngles_Portrait);
			break;
		case DeviceOrientation.PortraitUpsideDown:
			ChangeEulerAngles(useOrientation_PortraitUpsideDown, localEulerAngles_PortraitUpsideDown);
			break;
		default:
			break;
		}
	}
}
