/*
 * Counts application launches and game starts in PlayerPrefs and sends the counts along with
 * tracked events through EventTracking. The first instance to awake increments the launch counter
 * and sends an ApplicationLaunch event. GameStarted does the same for the game counter.
 * TrackGameEvent attaches both counters, while TrackEvent attaches only the launch count.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameEventTracking : MonoBehaviour_CustomBase {
	
	#region Private static variables
	private static GameEventTracking		_instance = null;
	#endregion

	#region Private static properties
	protected static GameEventTracking instance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject (typeof(GameEventTracking).ToString () + " (AutoInstantiated)");
				_instance = go.AddComponent<GameEventTracking> ();
			}
			return _instance; 
		} private set {
			_instance = value;
		}
	}
	#endregion

	#region Monobehaviour functions
	protected void Awake ()
	{
		// Only the surviving instance counts a launch; duplicates are destroyed before
		// ApplicationLaunched can run.
		if (!_instance || _instance == this) {
			_instance = this;
			ApplicationLaunched ();
			DontDestroyOnLoad (gameObject);
		} else {
			Destroy (this);
			return;
		}
	}
	#endregion

	#region Public static properties
	public static int applicationLaunchCounter {
		get {
			// The key is GameEventTracking.ApplicationLaunchCounter, and a missing key is stored
			// as 0 first.
			if (!PlayerPrefs.HasKey (GameEventTracking_PLAYERPREFS_PREFIX + ApplicationLaunchCounter_PLAYERPREFS)) {
				PlayerPrefs.SetInt (GameEventTracking_PLAYERPREFS_PREFIX + ApplicationLaunchCounter_PLAYERPREFS, 0);
			}
			return PlayerPrefs.GetInt (GameEventTracking_PLAYERPREFS_PREFIX + ApplicationLaunchCounter_PLAYERPREFS, 0);
		} protected set {
			PlayerPrefs.SetInt (GameEventTracking_PLAYERPREFS_PREFIX + ApplicationLaunchCounter_PLAYERPREFS, value);
		}
	}
	/// <summary>
	/// Uses a separate key, GameEventTracking.GameStartedCounter, seeded with 0 the same way.
	/// </summary>
	public static int gameStartedCounter {
		get {
			if (!PlayerPrefs.HasKey (GameEventTracking_PLAYERPREFS_PREFIX + GameStartedCounter_PLAYERPREFS)) {
				PlayerPrefs.SetInt (GameEventTracking_PLAYERPREFS_PREFIX + GameStartedCounter_PLAYERPREFS, 0);
			}
			return PlayerPrefs.GetInt (GameEventTracking_PLAYERPREFS_PREFIX + GameStartedCounter_PLAYERPREFS, 0);
		} protected set {
			PlayerPrefs.SetInt (GameEventTracking_PLAYERPREFS_PREFIX + GameStartedCounter_PLAYERPREFS, value);
		}
	}
	#endregion

	public 	const	string	applicationLaunchEventName 	= "ApplicationLaunch";
	public 	const	string	gameStartedEventName 		= "GameStarted";

	public 	const	string	GameEventTracking_PLAYERPREFS_PREFIX 	= "GameEventTracking.";
	public 	const	string	ApplicationLaunchCounter_PLAYERPREFS 	= "ApplicationLaunchCounter";
	public 	const	string	GameStartedCounter_PLAYERPREFS 			= "GameStartedCounter";

	/// <summary>
	/// The counter is sent under the unprefixed name: on the third launch, the field
	/// ApplicationLaunchCounter is 3.
	/// </summary>
	public	static	void 	TrackEvent (string eventName, params KeyValuePair<string, string>[] parameters)
	{
		EventTracking.TrackWithExtension (eventName, parameters,
		                                 new KeyValuePair<string, string>(ApplicationLaunchCounter_PLAYERPREFS, applicationLaunchCounter.ToString ()));
	}

	protected void ApplicationLaunched ()
	{
		// The counter is incremented before tracking, so the first launch reports 1.
		applicationLaunchCounter++;
		TrackEvent (applicationLaunchEventName);
	}

	public	static	void 	TrackGameEvent (string eventName, params KeyValuePair<string, string>[] parameters)
	{
		EventTracking.TrackWithExtension (eventName, parameters,
		                                  new KeyValuePair<string, string>(ApplicationLaunchCounter_PLAYERPREFS, applicationLaunchCounter.ToString ()),
		                                  new KeyValuePair<string, string>(GameStartedCounter_PLAYERPREFS, gameStartedCounter.ToString ()));
	}
	
	public	static	void 	GameStarted ()
	{
		// Same order as for launches: the first game start reports GameStartedCounter 1 together
		// with the current launch count.
		gameStartedCounter++;
		TrackGameEvent (gameStartedEventName);
	}
}
