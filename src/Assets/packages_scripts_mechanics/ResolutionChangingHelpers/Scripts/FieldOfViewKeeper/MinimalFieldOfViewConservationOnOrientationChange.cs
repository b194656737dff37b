/*
 * Keeps a camera's vertical field of view wide enough that the chosen minimum angles hold on the
 * screen's shorter and/or longer side. It recomputes only when the screen size changes, checked on
 * each update from UpdateEventDispatcher while enabled.
 */
using UnityEngine;

public class MinimalFieldOfViewConservationOnOrientationChange : MonoBehaviour_CustomBase {
	
	public Camera cameraToChange;
	
	public bool useForLargestDimension = false;
	public bool useForShortestDimension = true;
	
	[Range(1f, 179f)]
	public float minFovOnShortestDimension = 60f;
	[Range(1f, 179f)]
	public float minFovOnLargestDimension = 60f;
	
	/// <summary>
	/// Starting at 1×1 makes the first update after enabling see a size change and adapt at once.
	/// </summary>
	protected int lastWidth = 1;
	protected int lastHeight = 1;
	
	protected void OnEnable() 
	{
		UpdateEventDispatcher.AddUpdateDelegate(UpdateFOV);
	}

	protected void OnDisable() 
	{
		UpdateEventDispatcher.RemoveUpdateDelegate(UpdateFOV);
	}
	
	protected void UpdateFOV()
	{
		if(Screen.width != lastWidth || Screen.height != lastHeight)
		{
			lastWidth = Screen.width;
			lastHeight = Screen.height;
			AdaptFovToNewDimensions();
		}
	}
	
	public void AdaptFovToNewDimensions()
	{
		if(cameraToChange != null)
		{
			// Paysage :
			if(Screen.height < Screen.width)
			{
				float targetGlobalFov = 1f;
				
				bool isFovModified = false;
				
				if(useForShortestDimension) 
				{
					targetGlobalFov = Mathf.Max(targetGlobalFov, minFovOnShortestDimension);
					isFovModified = true;
				}
				
				if(useForLargestDimension) 
				{
					// Converts a horizontal minimum to vertical: with 90° and aspect 16/9, tan 45°
					// / 1.78 ≈ 0.5625, giving about 58.7°. When both flags are set, the larger
					// angle wins.
					targetGlobalFov = Mathf.Max(targetGlobalFov, 2f * Mathf.Rad2Deg * Mathf.Atan(Mathf.Tan(minFovOnLargestDimension * Mathf.Deg2Rad * 0.5f) / cameraToChange.aspect));
					isFovModified = true;
				}
				
				if(isFovModified)
				{
					cameraToChange.fieldOfView = targetGlobalFov;
				}
			}
			// Portrait :
			else
			{
				float targetGlobalFov = 1f;
				
				bool isFovModified = false;
				
				if(useForShortestDimension) 
				{
					// In portrait the short side is horizontal: with aspect 0.5625 and 60°, tan
					// 30° / 0.5625 ≈ 1.03, so the vertical angle becomes about 91.5°. A square
					// screen takes this branch.
					targetGlobalFov = Mathf.Max(targetGlobalFov, 2f * Mathf.Rad2Deg * Mathf.Atan((cameraToChange.aspect > 0f ? 1f / cameraToChange.aspect : 1f) * Mathf.Tan(minFovOnShortestDimension * Mathf.Deg2Rad * 0.5f)));
					isFovModified = true;
				}
				
				if(useForLargestDimension) 
				{
					targetGlobalFov = Mathf.Max(targetGlobalFov, minFovOnLargestDimension);
					isFovModified = true;
				}
				
				if(isFovModified)
				{
					cameraToChange.fieldOfView = targetGlobalFov;
				}
			}
		}
	}
}
