/*
 * A full-screen Ad that goes through the manager's interstitial path. On the first DisplayAd it
 * subscribes InterstitialDone to the manager's done and fail events, and HideAd unsubscribes it.
 * The registered flag prevents double subscription. With no manager, it still raises
 * onInterstitialDone, one frame-end later.
 */
using UnityEngine;
using System.Collections;

public class AdIntersticiel : Ad
{
	public event System.Action onInterstitialDone;
	protected bool registered = false;
	
	/// <summary>
	/// Always the whole screen, so the inherited fractional size fields are ignored.
	/// </summary>
	public override Vector2 GetPixelSize()
	{
		return new Vector2(Screen.width, Screen.height);
	}
	
	public override Vector2 GetPixelOffset()
	{
		return Vector2.zero;
	}
	
	public override void ForceResendAdRequest()
	{
		if(AdManager.manager != null)
		{
			AdManager.DebugLog(name + " ForceResendAdRequest", null, AdManager.DebugType.LOG);
			
			displaying = true;
			AdManager.manager.DisplayInterstitialAd(this);
		}
	}

	protected override void DisplayAd()
	{
		if(AdManager.manager != null)
		{
			if(!registered)
			{
				registered = true;
				AdManager.manager.OnAdDisplayFail += InterstitialDone;
				AdManager.manager.OnAdDisplayDone += InterstitialDone;
			}

			if(!displaying)
			{
				displaying = true;
				AdManager.manager.DisplayInterstitialAd(this);
			}
		}
		else
		{
			StartCoroutine(InterstitialDoneAtFrameEnd_Coroutine());
		}
	}
	
	/// <summary>
	/// Unlike the base class, this clears the flags but sends no hide request to the manager.
	/// </summary>
	protected override void HideAd()
	{
		if(displaying && AdManager.manager != null)
		{
			displaying = false;
		}

		if(registered && AdManager.manager != null)
		{
			registered = false;
			AdManager.manager.OnAdDisplayFail -= InterstitialDone;
			AdManager.manager.OnAdDisplayDone -= InterstitialDone;
		}
	}
	
	protected IEnumerator InterstitialDoneAtFrameEnd_Coroutine()
	{
		yield return new WaitForEndOfFrame();
		InterstitialDone();
	}

	/// <summary>
	/// Runs whether the ad finished or failed to display.
	/// </summary>
	protected virtual void InterstitialDone()
	{
		if(onInterstitialDone != null)
		{
			onInterstitialDone();
		}
	}
}
