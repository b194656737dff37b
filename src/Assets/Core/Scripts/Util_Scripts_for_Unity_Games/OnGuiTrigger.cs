/*
 * Runs every registered static callback from one OnGUI call. AddDelegate adds the callback and, on
 * first need, creates a persistent object carrying this component; destroying that instance drops
 * all callbacks.
 */
using UnityEngine;

public class OnGuiTrigger : MonoBehaviour_CustomBase
{
	public delegate void OnGuiMethod();
	
	protected static OnGuiTrigger instance = null;
	
	protected static event OnGuiMethod OnGuiEvent;
	
	protected static void SpawnGameObjectIfNeeded ()
	{
		if ( instance == null )
		{
			GameObject onGuiTriggerGameObject = new GameObject ();
			onGuiTriggerGameObject.name = "OnGuiTrigger (AutoInstantiated)";
			DontDestroyOnLoad (onGuiTriggerGameObject);
			instance = onGuiTriggerGameObject.AddComponent<OnGuiTrigger> ();
		}
	}
	
	protected void OnDestroy ()
	{
		// Only the shared instance clears the event; destroying any other copy leaves the
		// callbacks in place.
		if ( instance == this )
		{
			instance = null;
			OnGuiEvent = null;
		}
	}
	
	#region OnGUI callbacks
	
	protected void OnGUI ()
	{
		if ( OnGuiEvent != null )
			OnGuiEvent ();
	}
	
	public static void AddDelegate ( OnGuiMethod onGuiMethod )
	{
		OnGuiEvent += onGuiMethod;
		SpawnGameObjectIfNeeded ();
	}
	
	public static void RemoveDelegate ( OnGuiMethod onGuiMethod )
	{
		OnGuiEvent -= onGuiMethod;
	}
	
	#endregion
}
