/*
 * Base component for pooled objects. A pool calls Init with its pool name and then Activate when
 * it spawns the object, and Desactivate when the object comes back. An object with no pool ID set
 * in the inspector instead initialises and activates itself at Start. Subclasses extend these
 * three virtual steps.
 */
using UnityEngine;

public class PoolableObject : MonoBehaviour_CustomBase {

	private	GameObject	__gameObject;
	public GameObject _gameObject
	{
		get
		{
			if (__gameObject == null)
			{
				__gameObject	=	this.gameObject;
			}
			return	__gameObject;
		}
	}
	
	[Tooltip("If left empty, the PoolableObject will init and activate automaticaly at Start.")]
	public	string		gameObjectIDForPool;
	
	private	string		_gameObjectReferencedName;
	public 	string		gameObjectReferencedName
	{
		get	{	return	this._gameObjectReferencedName;	}
	}
	
	
	protected	void	Start()
	{
		
		if (string.IsNullOrEmpty(gameObjectIDForPool))
		{
			Init(string.Empty);
			Activate();
		}
	}
	
	public	virtual	void	Init(string __gameObjectReferencedName)
	{
		// override this method BEFORE Init of All
		__gameObject				=	this.gameObject;
		_gameObjectReferencedName	=	__gameObjectReferencedName;
		
		// Pools pass their configuration name here, so the inspector ID should match that name or
		// a warning is logged.
		if (_gameObjectReferencedName	!=	gameObjectIDForPool)
		{
			Debug.LogWarning("PoolableObject has not used with the same name (from inspector : "+gameObjectIDForPool+" ; from pool : "+_gameObjectReferencedName+" )");
		}
	}
	
	public	virtual	void	Activate()
	{
		// override this method AFTER Init of All
		this._gameObject.SetActive(true);
	}
	
	public virtual	void	Desactivate()
	{
		// override this method BEFORE Init of All
		this._gameObject.SetActive(false);
		// Clearing the parent first makes the local values below act as world values.
		this._transform.parent				=	null;
		this._transform.localPosition	=	Vector3.zero;
		this._transform.localEulerAngles	=	Vector3.zero;
		this._transform.localScale			=	Vector3.one;
	}


	
	public static PoolableObject GetComponentIn(GameObject go)
	{
		return	go.GetComponent<PoolableObject>();
	}

}
