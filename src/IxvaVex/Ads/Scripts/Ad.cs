/*
 * A component that asks the shared AdManager to show a banner while it is enabled, and to hide it
 * when it is disabled or destroyed. Start marks the component as started and requests the first
 * display. OnEnable only requests again after Start has run. The displaying flag pairs each
 * display request with one hide request. A static flag set on quit stops hide calls during
 * application teardown.
 */
using UnityEngine;

public class Ad : MonoBehaviour_CustomBase
{
	public string adPlacementName = string.Empty;
	
	public Vector2 adSize;
	public Vector2 adPositionOffset;
	
	public AdManager.BannerAdPositionLayout bannerAdPositionLayout;
	public AdManager.BannerAdType preferredBannerType;

	protected bool started = false;
	protected bool displaying = false;

	/// <summary>
	/// Static, so one quit notice stops hide calls for every Ad instance.
	/// </summary>
	protected static bool isShuttingDown = false;

	/// <summary>
	/// A component with magnitude 1 or less is a fraction of the screen; a larger one is pixels.
	/// For example, x = 0.5 on a 1080-wide screen gives 540, while x = 320 stays 320.
	/// </summary>
	public virtual Vector2 GetPixelSize()
	{
		return new Vector2(
			Mathf.Abs(adSize.x) <= 1f ? adSize.x * Screen.width : adSize.x,
			Mathf.Abs(adSize.y) <= 1f ? adSize.y * Screen.height : adSize.y);
	}

	public virtual Vector2 GetPixelOffset()
	{
		return new Vector2(
			Mathf.Abs(adPositionOffset.x) <= 1f ? adPositionOffset.x * Screen.width : adPositionOffset.x,
			Mathf.Abs(adPositionOffset.y) <= 1f ? adPositionOffset.y * Screen.height : adPositionOffset.y);
	}

	/// <summary>
	/// Sets displaying without checking it first, so the request is sent even when the ad is
	/// already shown.
	/// </summary>
	public virtual void ForceResendAdRequest()
	{
		if(AdManager.manager != null)
		{
			AdManager.DebugLog(name + " ForceResendAdRequest", null, AdManager.DebugType.LOG);
			displaying = true;
			AdManager.manager.DisplayBannerAd(this);
		}
	}

	// Use this for initialization
	protected virtual void Start ()
	{
		started = true;
		DisplayAd();
	}

	protected void OnApplicationQuit()
	{
		isShuttingDown = true;
	}

	public virtual void OnDestroy()
	{
		if(!isShuttingDown)
		{
			HideAd();
		}
	}

	protected virtual void OnEnable()
	{
		if(started)
		{
			DisplayAd();
		}
	}

	protected virtual void OnDisable()
	{
		if(!isShuttingDown)
		{
			HideAd();
		}
	}

	protected virtual void DisplayAd()
	{
		if(!displaying && AdManager.manager != null)
		{
			displaying = true;
			AdManager.manager.DisplayBannerAd(this);
		}
	}

	protected virtual void HideAd()
	{
		if(displaying && AdManager.manager != null)
		{
			displaying = false;
			AdManager.manager.HideBannerAd(this);
		}
	}
}
