/*
 * Forces a screen orientation while the component is enabled and sets another when it is disabled.
 * Meanwhile the forcing done by ScreenOrientationKeeper.instance is paused. The orientation is
 * reapplied on each of the six frames after enabling.
 */
using UnityEngine;
using System.Collections;

public class ScreenOrientationForScene : MonoBehaviour_CustomBase {

	public ScreenOrientation screenOrientationOnEnable = ScreenOrientation.AutoRotation;
	public ScreenOrientation screenOrientationOnDisable = ScreenOrientation.AutoRotation;
	
	/// <summary>
	/// Static, so every instance shares one quit flag; Unity calls OnApplicationQuit before the
	/// OnDisable that shutdown triggers, so the keeper is not re-armed while quitting.
	/// </summary>
	protected static bool isShuttingDown = false;
	
	public void OnEnable()
	{
		ScreenOrientationKeeper.instance.shouldForceScreenOrientation = false;
		
		Screen.orientation = screenOrientationOnEnable;
		
		StartCoroutine("ForceScreenOrientationSeveralFrames_Coroutine");
	}
	
	protected IEnumerator ForceScreenOrientationSeveralFrames_Coroutine()
	{
		yield return null;
		Screen.orientation = screenOrientationOnEnable;
		yield return null;
		Screen.orientation = screenOrientationOnEnable;
		yield return null;
		Screen.orientation = screenOrientationOnEnable;
		yield return null;
		Screen.orientation = screenOrientationOnEnable;
		yield return null;
		Screen.orientation = screenOrientationOnEnable;
		yield return null;
		Screen.orientation = screenOrientationOnEnable;
	}
	
	protected void OnApplicationQuit()
	{
		isShuttingDown = true;
	}
	
	public void OnDisable()
	{		
		if(!isShuttingDown)
		{
			ScreenOrientationKeeper.instance.shouldForceScreenOrientation = true;
		}
		
		// Stopping by name reaches the coroutine only because it was started by name.
		StopCoroutine("ForceScreenOrientationSeveralFrames_Coroutine");
		Screen.orientation = screenOrientationOnDisable;
		
		Debug.Log(name + " - OnDisable Screen.orientation : " + Screen.orientation + " ; Input.deviceOrientation : " + Input.deviceOrientation);
	}
}
