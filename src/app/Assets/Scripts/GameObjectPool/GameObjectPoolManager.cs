/*
 * Keeps one pool per configured name and hands out or takes back instances of each prefab. The
 * first manager registers itself in Awake and builds the pools in Init. Spawn, despawn and count
 * calls all read the dictionary Init creates, so Init must run before any of them. Spawning looks
 * up the pool by name; despawning finds it through the name stored on the object's PoolableObject.
 * Prefabs carrying a PoolableObject get separate in-scene and stored lists, while plain prefabs
 * share one list and are told apart by whether they are active.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GameObjectPoolManager : MonoBehaviour_CustomBase
{
	/// <summary>
	/// One inspector entry per pool: name is the lookup key, and initialNumberOfInstances copies
	/// are created up front.
	/// </summary>
	[System.Serializable]
	public	class	GameObjectPoolConfiguration
	{
		public	string		name;
		public	string		prefabCode;
		public	GameObject	prefabOriginal;
		public	int			initialNumberOfInstances;
		
		/// <summary>
		/// When true, returned instances are destroyed rather than kept for reuse.
		/// </summary>
		public	bool		destroyGameObjectInsteadOfStoring	=	false;	// Value set to false is Prefered because it will help having something to destroy in game
	}
	
	public bool initOnAwake = true;
	
	/// <summary>
	/// Logs each time a PoolableObject pool must create a new instance because none is stored.
	/// </summary>
	public bool logUnityInstantiate = false;
	
	/// <summary>
	/// Set by the first manager to wake; pools and poolable objects reach the manager through this
	/// static.
	/// </summary>
	private static		GameObjectPoolManager	_manager;
	public	static		GameObjectPoolManager	manager
	{
		get { return _manager;	}
	}
	
	// Used in Inspector
	public	List<GameObjectPoolConfiguration>	gameObjectPoolConfigurations;
	
	private	Dictionary<string, GameObjectPool>	dictionnaryOfGameObjectsReferenced;
	

	//Unity Default functions
	private	void	Awake()
	{
		// A second manager removes only its own component, leaving its GameObject, and the first
		// manager stays in charge.
		if (manager	!=	null)
		{
			Destroy(this);
			return;
		}
		_manager = this;
		
		if (initOnAwake)
		{
			Init();
		}
	}

	
	
	
	
	
	
	
	// INIT
	public	void	Init()
	{
		// Rebuilding replaces every pool without destroying the instances the old pools held.
		// Dictionary.Add throws if two configurations share a name.
		dictionnaryOfGameObjectsReferenced = new Dictionary<string, GameObjectPool>();
		
		foreach(GameObjectPoolConfiguration gopc in gameObjectPoolConfigurations)
		{
			dictionnaryOfGameObjectsReferenced.Add(gopc.name, new GameObjectPool(gopc));
		}
	}






	//Create instance
	public GameObject CreateNewInstanceOf(string poolableObjectID) 										{	return	CreateNewInstanceOf(poolableObjectID, Vector3.zero);	}
	/// <summary>
	/// These overloads fill in defaults of zero position, zero rotation, unit scale and no parent
	/// before reaching the full version.
	/// </summary>
	public GameObject CreateNewInstanceOf(string poolableObjectID, Transform parentForSpawn) 				{	return	CreateNewInstanceOf(poolableObjectID, Vector3.zero, parentForSpawn);	}
	
	public GameObject CreateNewInstanceOf(string poolableObjectID, Vector3 positionForSpawn) 				{	return	CreateNewInstanceOf(poolableObjectID, positionForSpawn, Vector3.zero);	}
	public GameObject CreateNewInstanceOf(string poolableObjectID, Vector3 positionForSpawn, Transform parentForSpawn) 		{	return	CreateNewInstanceOf(poolableObjectID, positionForSpawn, Vector3.zero, parentForSpawn);	}
	
	public GameObject CreateNewInstanceOf(string poolableObjectID, Vector3 positionForSpawn, Vector3 eulerAnglesForSpawn)	{	return	CreateNewInstanceOf(poolableObjectID, positionForSpawn, eulerAnglesForSpawn, Vector3.one);	}
	public GameObject CreateNewInstanceOf(string poolableObjectID, Vector3 positionForSpawn, Vector3 eulerAnglesForSpawn, Transform parentForSpawn)	{	return	CreateNewInstanceOf(poolableObjectID, positionForSpawn, eulerAnglesForSpawn, Vector3.one, parentForSpawn);	}
	
	public GameObject CreateNewInstanceOf(string poolableObjectID, Vector3 positionForSpawn, Vector3 eulerAnglesForSpawn, Vector3 localScaleForSpawn)	{	return	CreateNewInstanceOf(poolableObjectID, positionForSpawn, eulerAnglesForSpawn, localScaleForSpawn, null	);	}
	/// <summary>
	/// Values are applied as local position, local Euler angles and local scale after parenting, so
	/// with a null parent they are world values. An unknown ID logs an error and returns null.
	/// </summary>
	public GameObject CreateNewInstanceOf(string poolableObjectID, Vector3 positionForSpawn, Vector3 eulerAnglesForSpawn, Vector3 localScaleForSpawn, Transform parentForSpawn)	
	{
		if (dictionnaryOfGameObjectsReferenced.ContainsKey(poolableObjectID))
		{
			return	dictionnaryOfGameObjectsReferenced[poolableObjectID].Instantiate(positionForSpawn, eulerAnglesForSpawn, localScaleForSpawn, parentForSpawn);
		}
		else
		{
			Debug.LogError("GameObjectsPool does not have an object called by ID : " + poolableObjectID);
			return	null;
		}
	}





	//Delete instance
	public	void	DestroyGameObject(GameObject go)
	{
		if (go == null)
		{
			Debug.LogError("Tried to destroy null in DestroyGameObject");
			return;
		}
		
		// An object without a PoolableObject is deactivated and parked under the manager. If it
		// came from a plain pool, it stays in that pool's list and becomes reusable.
		PoolableObject po = PoolableObject.GetComponentIn(go);
		if (po == null)
		{
			// No poolable component, so no pool can handle this
			GameObjectPool.DeleteGameObject(go);
			return;
		}
		
		// The name recorded by PoolableObject.Init picks the pool. An object initialised under a
		// name with no pool is only logged and keeps its current state.
		if (dictionnaryOfGameObjectsReferenced.ContainsKey(po.gameObjectReferencedName))
		{
			dictionnaryOfGameObjectsReferenced[po.gameObjectReferencedName].Delete(po);
		}
		else
		{
			Debug.LogError("GameObjectsPool does not have an object called by ID : " + po.gameObjectReferencedName);
		}
	}





	//Information
	public	int	GetNumberOfInstancesInSceneOf(string gameObjectID)
	{
		// An unknown ID logs an error and reports zero, so a zero count does not prove the pool
		// exists; HasObjectForID checks that.
		if (dictionnaryOfGameObjectsReferenced.ContainsKey(gameObjectID))
		{
			return	dictionnaryOfGameObjectsReferenced[gameObjectID].numberOfInstancesInScene;
		}
		else
		{
			Debug.LogError("GameObjectsPool does not have an object called by ID : " + gameObjectID);
			return	0;
		}
	}
	public	int	GetNumberOfInstancesStoredOf(string gameObjectID)
	{
		if (dictionnaryOfGameObjectsReferenced.ContainsKey(gameObjectID))
		{
			return	dictionnaryOfGameObjectsReferenced[gameObjectID].numberOfInstancesStored;
		}
		else
		{
			Debug.LogError("GameObjectsPool does not have an object called by ID : " + gameObjectID);
			return	0;
		}
	}


	
	public	bool	HasObjectForID(string objectID)
	{
		return (dictionnaryOfGameObjectsReferenced.ContainsKey(objectID) == true);
	}
	



	//Display
	public	string	GetPoolStateDescription()
	{
		// Builds a tab-separated table: a header line, then one line per pool with its in-scene
		// and stored counts.
		string desc	=	string.Empty;
		
		desc	+=	"\t\t\t InScene | Stored\n";
		
		foreach(GameObjectPool gop in dictionnaryOfGameObjectsReferenced.Values)
		{
			desc	+=	gop.name + "\t " + manager.GetNumberOfInstancesInSceneOf(gop.name) + " \t " + manager.GetNumberOfInstancesStoredOf(gop.name)   +		 "\n";
		}
		
		return	desc;
	}
	private	Vector2	guiScrollPosition;
	/// <summary>
	/// Uses GUILayout, so it has to be called during an OnGUI pass.
	/// </summary>
	public	void	DisplayPoolStateDescriptionInGUILayout()
	{
		guiScrollPosition	=	GUILayout.BeginScrollView(guiScrollPosition);
		GUILayout.BeginVertical("box");
		
		GUILayout.BeginHorizontal();
		GUILayout.Label(string.Empty, GUILayout.Width(200));
		GUILayout.Label("InScene", GUILayout.Width(100));
		GUILayout.Label("Stored", GUILayout.Width(100));
		GUILayout.EndHorizontal();
				
		// Running sums for the last row, whose first cell shows in-scene plus stored; for example,
		// 3 in scene and 5 stored show TOTAL : 8.
		int totalInScene = 0;
		int totalStored = 0;
		foreach(GameObjectPool gop in dictionnaryOfGameObjectsReferenced.Values)
		{
			int inSceneCount = manager.GetNumberOfInstancesInSceneOf(gop.name);
			int storedCount = manager.GetNumberOfInstancesStoredOf(gop.name);
			
			totalInScene	+=	inSceneCount;
			totalStored	+=	storedCount;
			
			GUILayout.BeginHorizontal();
			GUILayout.Label(gop.name, GUILayout.Width(200));
			GUILayout.Label(inSceneCount.ToString(), GUILayout.Width(100));
			GUILayout.Label(storedCount.ToString(), GUILayout.Width(100));
			GUILayout.EndHorizontal();
		}
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("TOTAL : " + (totalInScene + totalStored), GUILayout.Width(200));
		GUILayout.Label(totalInScene.ToString(), GUILayout.Width(100));
		GUILayout.Label(totalStored.ToString(), GUILayout.Width(100));
		GUILayout.EndHorizontal();
		
		GUILayout.EndVertical();
		GUILayout.EndScrollView();
	}

	




	/// <summary>
	/// Holds the instances of one prefab. If the prefab has a PoolableObject, live instances sit in
	/// instancesInScene and returned ones in instancesStored. Otherwise instancesStored stays null
	/// and every instance remains in instancesInScene, with inactive ones counting as stored.
	/// </summary>
	public class	GameObjectPool
	{
		private		string		nameID;
		public		string		name
		{
			get { return	nameID;	}
		}
		
		private		GameObject	prefabOriginal;
		
		private		int			initialNumberOfInstances;



		private		List<GameObject>	instancesInScene;
		public		int	numberOfInstancesInScene
		{ 
			get {
				// For plain prefabs both counts scan the same list: 4 instances with 1 inactive
				// give 3 in scene and 1 stored. activeInHierarchy also depends on parents, so
				// instances under an inactive parent count as stored.
				return	(usePoolableObjectComponent) ? instancesInScene.Count : instancesInScene.Where(item => item.activeInHierarchy == true).Count();
				}
		}
		
		private		List<GameObject>	instancesStored;
		public		int numberOfInstancesStored
		{ 
			get {
				return	(usePoolableObjectComponent) ? instancesStored.Count : instancesInScene.Where(item => item.activeInHierarchy == false).Count();
				}
		}


		
		private		bool				usePoolableObjectComponent;

		private		bool				destroyGameObjectInsteadOfStoring;
	
	
		// CONSTRUCTOR
		public GameObjectPool(GameObjectPoolConfiguration gopc)
		{
			nameID							=	gopc.name;
			destroyGameObjectInsteadOfStoring	=	gopc.destroyGameObjectInsteadOfStoring;
			// Without a prefab, the constructor logs and returns before the lists are made or any
			// instance is created.
			if (gopc.prefabOriginal != null)
			{
				prefabOriginal = gopc.prefabOriginal;
			}
			else
			{
				Debug.LogError("GameObjectPoolManager does not have a prefabCode or a prefab for GameObjectPool named " + gopc.name);
				return;
			}
			
			initialNumberOfInstances		= 	gopc.initialNumberOfInstances;
			
			usePoolableObjectComponent		=	(PoolableObject.GetComponentIn(prefabOriginal) != null);
			if (usePoolableObjectComponent)
			{
				instancesInScene			=	new List<GameObject>();
				instancesStored				= 	new List<GameObject>();
			}
			else
			{
				instancesInScene			=	new List<GameObject>();
				instancesStored				= 	null;
			}

			// Each instance is listed as in scene, activated once, then sent through the normal
			// return path, so it ends inactive under the manager. In a PoolableObject pool with
			// destroyGameObjectInsteadOfStoring set, that return destroys it.
			for(int i = 0 ; i < initialNumberOfInstances ; i++)
			{
				GameObject	go	=	null;
				if (usePoolableObjectComponent)
				{
					go	=	Object.Instantiate(prefabOriginal) as GameObject;
					
					PoolableObject	po = PoolableObject.GetComponentIn(go);
					if (po != null)
					{
						po.Init(nameID);
					}
					
					// Added before Delete, because Delete only accepts objects listed as in scene.
					instancesInScene.Add(go);
					
					// We need an activation cycle to avoid sleep problems
					po.Activate();
					Delete(po);
				}
				else
				{
					go	=	Object.Instantiate(prefabOriginal) as GameObject;
					instancesInScene.Add(go);
					go.SetActive(true);
					DeleteGameObject(go);
				}
			}
		}
		

		public GameObject 	Instantiate()																												{	return	Instantiate(Vector3.zero);	}
		public GameObject 	Instantiate(Vector3 localPostionForInstance)																				{	return	Instantiate(localPostionForInstance, Vector3.zero);	}
		public GameObject 	Instantiate(Vector3 localPostionForInstance, Vector3 localEulerAnglesForInstance)											{	return	Instantiate(localPostionForInstance, localEulerAnglesForInstance, Vector3.one);	}
		public GameObject 	Instantiate(Vector3 localPostionForInstance, Vector3 localEulerAnglesForInstance, Vector3 localScaleForinstance)				{	return	Instantiate(localPostionForInstance, localEulerAnglesForInstance, localScaleForinstance, null);	}
		
		/// <summary>
		/// Reuses a stored instance if there is one, otherwise instantiates the prefab. It then
		/// parents the instance, sets its local position, rotation and scale, and activates it.
		/// </summary>
		public GameObject 	Instantiate(Vector3 localPostionForInstance, Vector3 localEulerAnglesForInstance, Vector3 localScaleForinstance, Transform parentForInstance)
		{
			GameObject	go	=	null;
			
			if (usePoolableObjectComponent)
			{
				PoolableObject	po	=	null;
				
				if (instancesStored.Count <= 0)
				{
					if (GameObjectPoolManager.manager.logUnityInstantiate)
					{
						Debug.Log("Instantiate new " + nameID + " (already " + (numberOfInstancesInScene + numberOfInstancesStored) + ")");
					}
					
					// EXPANDING POOL
					go	=	Object.Instantiate(prefabOriginal) as GameObject;
					po	=	PoolableObject.GetComponentIn(go);
					if (po != null)
					{
						po.Init(nameID);
					}
					else
					{
						Debug.LogWarning("Try to instantiate an object with a PoolableObject component but the object does not have one");
					}
				}
				else
				{				
					// Taking index 0 while returns append at the end makes reuse first-in,
					// first-out.
					go	=	instancesStored[0];
					instancesStored.RemoveAt(0);
				
					po	=	PoolableObject.GetComponentIn(go);
				}
				

				instancesInScene.Add(go);
			

				// The transform is set before Activate, so the object is already placed when
				// subclass behaviour starts.
				po._transform.parent			=	parentForInstance;
				po._transform.localPosition		=	localPostionForInstance;
				po._transform.localEulerAngles	=	localEulerAnglesForInstance;
				po._transform.localScale		=	localScaleForinstance;

				po.Activate();
			}
			else
			{
				// With this flag, every inactive instance is destroyed first and go stays null, so
				// a fresh copy is always instantiated below.
				if (destroyGameObjectInsteadOfStoring)
				{
					// Like a Pooled PoolableObject, the object is not deleted, but desactivated
					// If we need to create a new one and there is no desactivated, we destroy a desactivated object
					List<GameObject>	toDelete	=	instancesInScene.Where(item => item.activeInHierarchy == false).ToList();
					// We go down cause we delete
					for(int i = toDelete.Count -1 ; i >= 0 ; i--)
					{
						GameObject	d	=	toDelete[i];
						instancesInScene.Remove(d);
						Destroy(d);
					}
				}
				else
				{
					// Otherwise the first inactive instance in list order is reused in place and
					// stays in the list.
					go	=	instancesInScene.Where(item => item.activeInHierarchy == false).FirstOrDefault();
				}

				// Reached when nothing inactive was found or everything inactive was destroyed;
				// the new copy is tracked as in scene.
				if (go == null)
				{
					// EXPANDING POOL
					go	=	Object.Instantiate(prefabOriginal) as GameObject;
					instancesInScene.Add(go);
				}
				

				
				Transform	transform = go.transform;
				transform.parent			=	parentForInstance;
				transform.localPosition		=	localPostionForInstance;
				transform.localEulerAngles	=	localEulerAnglesForInstance;
				transform.localScale		=	localScaleForinstance;
				go.SetActive(true);
			}
			
			return	go;
		}
		




		/// <summary>
		/// Returns an instance this pool handed out. It is destroyed if the configuration says so;
		/// otherwise it is deactivated, parented under the manager and appended to instancesStored.
		/// An object not listed as in scene only logs an error, so a second return of the same
		/// object is refused.
		/// </summary>
		public void Delete(PoolableObject poolableObject)
		{
			if (instancesInScene.Contains(poolableObject._gameObject))
			{
				if (destroyGameObjectInsteadOfStoring)	// If World Destruction may be allowed
				{
					GameObject	d	=	poolableObject._gameObject;
					instancesInScene.Remove(d);
					Destroy(d);
				}
				else
				{
					// Init enable to know if instancesInScene is cleaned up
					if (!instancesInScene.Remove(poolableObject._gameObject))
					{
						Debug.LogError("Can not remove "+poolableObject._gameObject.name+" "+poolableObject._gameObject.GetInstanceID()+" of type " + poolableObject.gameObjectReferencedName + " from instancesInScene");
					}
					
					if (poolableObject	!=	null)
					{
						// Desactivate resets the transform with no parent; only after that is the
						// object moved under the manager.
						poolableObject.Desactivate();
						poolableObject._transform.parent	=	GameObjectPoolManager.manager._transform;
					}
					else
					{
						Debug.LogError("Instantiated GameObject " + nameID + " has no component PoolableObject");
					}
					
					instancesStored.Add(poolableObject._gameObject);
				}
			}
			else
			{
				Debug.LogError("Instantiated GameObject " + nameID + " is not in scene");
			}
		}
		/// <summary>
		/// Deactivates a plain object and parks it under the manager with an identity local
		/// transform. It stays in whatever pool list holds it, so that pool counts it as stored.
		/// </summary>
		public static void DeleteGameObject(GameObject go)
		{
			go.SetActive(false);
			
			Transform	transform = go.transform;
			transform.parent			=	GameObjectPoolManager.manager._transform;
			transform.localPosition		=	Vector3.zero;
			transform.localEulerAngles	=	Vector3.zero;
			transform.localScale		=	Vector3.one;
		}
	}
}
