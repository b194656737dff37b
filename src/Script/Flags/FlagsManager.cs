/*
 * Stores named boolean flags as PlayerPrefs integers (1 or 0) under keys prefixed with FLAG_,
 * reached through a self-creating singleton that survives scene loads.
 */
using UnityEngine;

public class FlagsManager : MonoBehaviour_CustomBase {

	public const string FLAG_PLAYERPREFS_PREFIX = "FLAG_";
	
	#region Public static properties
	protected static FlagsManager _manager = null;
	public static FlagsManager manager {
		get {
			if (_manager == null) {
				GameObject go = new GameObject ("FlagsManager (AutoInstantiated)");
				go.AddComponent<FlagsManager>();
			}
			return _manager; 
		} protected set {
			_manager = value;
		}
	}
	#endregion

	#region Monobehaviour functions
	private void Awake()
	{
		if(!_manager)
		{
			manager = this;
			DontDestroyOnLoad(this.gameObject);
		} else
		{
			Destroy (this);
			return;
		}
	}
	#endregion

	public 	bool	DoesFlagExist(string flagName) 	{ return PlayerPrefs.HasKey (FLAG_PLAYERPREFS_PREFIX + flagName);	}
	/// <summary>
	/// Reading a missing flag first writes it as false, so DoesFlagExist returns true afterwards.
	/// </summary>
	public 	bool 	IsFlagUp(string flagName) 		{ if(!DoesFlagExist(flagName)) { SetFlag (flagName, false); }; return PlayerPrefs.GetInt(FLAG_PLAYERPREFS_PREFIX + flagName, 0) == 1;	}
	public  void	SetFlag(string flagName, bool value)  { PlayerPrefs.SetInt(FLAG_PLAYERPREFS_PREFIX + flagName, (value == true) ? 1 : 0);	}
	/// <summary>
	/// Removes the key entirely; the next IsFlagUp recreates it as false.
	/// </summary>
	public 	void 	DeleteFlag(string flagName)		{ PlayerPrefs.DeleteKey (FLAG_PLAYERPREFS_PREFIX + flagName);	}
}
