/*
 * Lets any code hook static callbacks into Unity's Update, FixedUpdate and LateUpdate loops. The
 * first Add call creates a hidden GameObject that persists across scene loads and forwards each
 * engine callback to the subscribers. Remove unsubscribes, and destroying that object clears all
 * subscribers.
 */
using UnityEngine;

public class UpdateEventDispatcher : MonoBehaviour_CustomBase 
{
	public delegate void UpdateMethod();	
	
 	public delegate void FixedUpdateMethod();	
 	
 	public delegate void LateUpdateMethod();	
	
	protected static UpdateEventDispatcher instance = null;
	
	protected static event FixedUpdateMethod FixedUpdateEvent;
	
	protected static event LateUpdateMethod LateUpdateEvent;
	
	protected static event UpdateMethod UpdateEvent;
	
	/// <summary>
	/// Unity's overloaded null check treats a destroyed dispatcher as null, so a later Add spawns a
	/// new one.
	/// </summary>
	protected static void SpawnGameObjectIfNeeded ()
	{
		if ( instance == null )
		{
			GameObject eventDispatcherGameObject = new GameObject ();
			eventDispatcherGameObject.name = "UpdateEventDispatcher (AutoInstantiated)";
			DontDestroyOnLoad (eventDispatcherGameObject);
			instance = eventDispatcherGameObject.AddComponent<UpdateEventDispatcher> ();
		}
	}
	
	/// <summary>
	/// The events are static, so clearing them here drops every subscriber, including those for any
	/// dispatcher spawned later.
	/// </summary>
	protected void OnDestroy ()
	{
		UpdateEvent = null;
		FixedUpdateEvent = null;
		LateUpdateEvent = null;
	}
	
	#region Update callbacks
	
	protected void Update ()
	{
		if ( UpdateEvent != null )
			UpdateEvent ();
	}
	
	public static void AddUpdateDelegate ( UpdateMethod updateMethod )
	{
		// Adding the same method twice subscribes it twice, so it runs twice per frame until it is
		// removed twice.
		UpdateEvent += updateMethod;
		SpawnGameObjectIfNeeded ();
	}
	
	public static void RemoveUpdateDelegate ( UpdateMethod updateMethod )
	{
		UpdateEvent -= updateMethod;
	}
	
	#endregion
	
	#region FixedUpdate
	
	protected void FixedUpdate ()
	{
		if ( FixedUpdateEvent != null )
			FixedUpdateEvent ();
	}
	
	public static void AddFixedUpdateDelegate ( FixedUpdateMethod fixedUpdateMethod )
	{
		FixedUpdateEvent += fixedUpdateMethod;
		SpawnGameObjectIfNeeded ();
	}
	
	public static void RemoveFixedUpdateDelegate ( FixedUpdateMethod fixedUpdateMethod )
	{
		FixedUpdateEvent -= fixedUpdateMethod;
	}
	
	#endregion
	
	#region LateUpdate
	
	protected void LateUpdate ()
	{
		if ( LateUpdateEvent != null )
			LateUpdateEvent ();
	}
	
	public static void AddLateUpdateDelegate ( LateUpdateMethod lateUpdateMethod )
	{
		LateUpdateEvent += lateUpdateMethod;
		SpawnGameObjectIfNeeded ();
	}
	
	public static void RemoveLateUpdateDelegate ( LateUpdateMethod lateUpdateMethod )
	{
		LateUpdateEvent -= lateUpdateMethod;
	}
	
	#endregion
}
