/*
 * Keeps this object alive across scene loads. After Start subscribes to the manager's click event,
 * it fires an unawaited web request to the manager's tracking URL on each click while the network
 * is reachable.
 */
using UnityEngine;

public class AdClickTracker_MMC : MonoBehaviour_CustomBase
{
	// Use this for initialization
	protected void Awake ()
	{
		DontDestroyOnLoad(gameObject);
	}

	protected void Start()
	{
		if(AdManager.manager != null)
		{
			AdManager.manager.OnAdClicked += TrackAdClick;
		}
	}

	protected void TrackAdClick()
	{
		if(Application.internetReachability != NetworkReachability.NotReachable && AdManager.manager != null)
		{
			string trackRequest = AdManager.manager.GetAdClickTrackServerRequest();
			
			AdManager.DebugLog("Ad click tracking request url (" + trackRequest.Length.ToString() + ") : " + trackRequest, this, AdManager.DebugType.LOG);
			
			// The request object is dropped, and its response is never read.
			new WWW(trackRequest);
		}
	}
}
