/*
 * Connects an ad plugin to AdManager. Requests go out through the abstract *_Derived hooks, and
 * the plugin's callbacks come back into the protected handlers below, which update the request,
 * loaded and displayed flags and report success, failure, completion or clicks through the base
 * class. The public entry points call Init themselves, so the plugin is set up and subscribed
 * before any hook runs, and only once until OnDestroy unsubscribes. Ads are always loaded hidden
 * and shown only when the receive event finds their request still pending, so a cancel or hide in
 * between keeps them hidden.
 */
using UnityEngine;

// Base of the ad providers that come as a plugin (NeatPlug's plugins: AdMob, ...).
// The plugin is driven through the *_Derived hooks, its events come back to the handlers below,
// which report to AdManager through IAdProvider.
public abstract class AdProviderNeatPlug : IAdProvider
{
	public enum BannerAdType
	{
		Universal_SmartBanner,
		Universal_Banner_320x50,
		Tablets_IAB_MRect_300x250,
		Tablets_IAB_Banner_468x60,
		Tablets_IAB_LeaderBoard_728x90,
		Tablets_IAB_SkyScraper_160x600
	}

	// used when the requesting Ad has no preferred banner type, or one this provider has not
	public BannerAdType defaultBannerAdType = BannerAdType.Universal_SmartBanner;
	public AdManager.BannerAdPositionLayout defaultBannerAdPositionLayout = AdManager.BannerAdPositionLayout.Bottom_Centered;

	/// <summary>
	/// Makes Init_Derived and the event subscription run once; OnDestroy clears it, so a later Init
	/// sets the plugin up and subscribes again.
	/// </summary>
	protected bool initialized = false;

	/// <summary>
	/// True from a display request until the plugin's receive or fail event; a cancel clears it so
	/// a late receive is ignored.
	/// </summary>
	protected bool interstitialAdRequested = false;
	/// <summary>
	/// Set when the interstitial is shown and cleared on dismiss, so OnIntersticialAd_Done is
	/// reported once per display.
	/// </summary>
	protected bool interstitialAdDisplayed = false;

	/// <summary>
	/// True while a banner load is pending and should be shown on arrival; HideBannerAd clears it
	/// to drop a banner still on its way.
	/// </summary>
	protected bool bannerAdRequested = false;
	protected bool bannerAdLoaded = false;
	protected bool bannerAdDisplayed = false;
	/// <summary>
	/// The type of the last banner load, compared on the next DisplayBannerAd to decide whether the
	/// received banner can be reused.
	/// </summary>
	protected BannerAdType bannerAdLoadedType;

	//----
	#region Hooks to implement for each plugin

	protected abstract void Init_Derived();
	protected abstract void SubscribeToPluginsEvents();
	protected abstract void UnsubscribeToPluginsEvents();

	protected abstract void LoadInterstitialAd_Derived(bool hide = false);
	protected abstract void ShowInterstitialAd_Derived();

	protected abstract void LoadBannerAd_Derived(BannerAdType adType, AdManager.BannerAdPositionLayout layout, int offsetX = 0, int offsetY = 0, bool hide = false);
	protected abstract void ShowBannerAd_Derived();
	protected abstract void HideBannerAd_Derived();
	protected abstract bool RepositionBannerAd_Derived(AdManager.BannerAdPositionLayout layout, int offsetX = 0, int offsetY = 0);
	protected abstract bool IsBannerAdTypeAvailable(BannerAdType bannerAdType);

	#endregion

	//----
	#region IAdProvider

	public override void Init()
	{
		// base.Init runs on every call, before the guard below.
		base.Init();

		if (!initialized)
		{
			initialized = true;
			Init_Derived();
			SubscribeToPluginsEvents();
		}
	}

	protected virtual void OnDestroy()
	{
		if (initialized)
		{
			initialized = false;
			UnsubscribeToPluginsEvents();
		}
	}

	public override void DisplayInterstitialAd()
	{
		Init();

		interstitialAdRequested = true;
		// loaded hidden, shown when received
		LoadInterstitialAd_Derived(true);
	}

	public override void CancelInterstitialAd()
	{
		interstitialAdRequested = false;
		base.CancelInterstitialAd();
	}

	public override void DisplayBannerAd()
	{
		Init();

		// With no AdManager or no requesting Ad, the defaults below are used for type, layout and
		// offset.
		Ad requestOrigin = AdManager.manager != null ? AdManager.manager.lastAdRequestFrom : null;

		BannerAdType bannerAdType = GetBannerAdType(requestOrigin);
		AdManager.BannerAdPositionLayout layout = requestOrigin != null ? requestOrigin.bannerAdPositionLayout : defaultBannerAdPositionLayout;
		Vector2 offset = requestOrigin != null ? requestOrigin.GetPixelOffset() : Vector2.zero;
		// Offsets are rounded to whole pixels, e.g. 12.6 becomes 13 and -0.4 becomes 0.
		int offsetX = Mathf.RoundToInt(offset.x);
		int offsetY = Mathf.RoundToInt(offset.y);

		// Reposition is tried only when a banner of the same type is loaded; if the plugin
		// refuses, the banner is loaded again. E.g. a loaded 320x50 requested again as 320x50 is
		// moved and shown at once with success, while a request for 300x250 starts a new load.
		if (bannerAdLoaded && bannerAdLoadedType == bannerAdType && RepositionBannerAd_Derived(layout, offsetX, offsetY))
		{
			// same banner already received: moved and shown again
			bannerAdRequested = false;
			ShowBannerAd_Derived();
			bannerAdDisplayed = true;
			OnBannerAd_Success();
		}
		else
		{
			// loaded hidden, shown when received
			bannerAdLoaded = false;
			bannerAdRequested = true;
			bannerAdLoadedType = bannerAdType;
			LoadBannerAd_Derived(bannerAdType, layout, offsetX, offsetY, true);
		}
	}

	public override void HideBannerAd()
	{
		bannerAdRequested = false;

		// The plugin is asked to hide only when it has something loaded or shown; the displayed
		// flag is cleared in every case.
		if (bannerAdLoaded || bannerAdDisplayed)
		{
			HideBannerAd_Derived();
		}
		bannerAdDisplayed = false;
	}

	#endregion

	// the requesting Ad's preferred banner type if this provider has it, else the default one
	protected BannerAdType GetBannerAdType(Ad requestOrigin)
	{
		BannerAdType preferredBannerAdType;
		// The preferred type is used only when it maps onto this provider's types and the plugin
		// reports it available; otherwise the default is returned.
		if (requestOrigin != null && TryGetBannerAdType(requestOrigin.preferredBannerType, out preferredBannerAdType) && IsBannerAdTypeAvailable(preferredBannerAdType))
		{
			return preferredBannerAdType;
		}
		return defaultBannerAdType;
	}

	protected static bool TryGetBannerAdType(AdManager.BannerAdType adManagerBannerAdType, out BannerAdType bannerAdType)
	{
		switch (adManagerBannerAdType)
		{
		case AdManager.BannerAdType.Universal_SmartBanner :
			bannerAdType = BannerAdType.Universal_SmartBanner;
			return true;

		case AdManager.BannerAdType.Universal_Banner_320x50 :
			bannerAdType = BannerAdType.Universal_Banner_320x50;
			return true;

		case AdManager.BannerAdType.Tablets_IAB_MRect_300x250 :
			bannerAdType = BannerAdType.Tablets_IAB_MRect_300x250;
			return true;

		case AdManager.BannerAdType.Tablets_IAB_Banner_468x60 :
			bannerAdType = BannerAdType.Tablets_IAB_Banner_468x60;
			return true;

		case AdManager.BannerAdType.Tablets_IAB_LeaderBoard_728x90 :
			bannerAdType = BannerAdType.Tablets_IAB_LeaderBoard_728x90;
			return true;

		case AdManager.BannerAdType.Tablets_IAB_SkyScraper_160x600 :
			bannerAdType = BannerAdType.Tablets_IAB_SkyScraper_160x600;
			return true;

		// AdManager types with no counterpart here still set the out value, but false makes
		// GetBannerAdType ignore it.
		default:
			bannerAdType = BannerAdType.Universal_SmartBanner;
			return false;
		}
	}

	//----
	#region Plugin events handler (banner)

	protected void OnReceiveAd()
	{
		AdManager.DebugLog("OnReceiveAd", this, AdManager.DebugType.LOG);
		// Marked loaded even when nothing is waiting, so a later DisplayBannerAd of the same type
		// can show it without loading.
		bannerAdLoaded = true;

		if (bannerAdRequested)
		{
			bannerAdRequested = false;
			ShowBannerAd_Derived();
			bannerAdDisplayed = true;
			OnBannerAd_Success();
		}
	}

	protected void OnFailedToReceiveAd(string errorMessage)
	{
		AdManager.DebugLog("OnFailedToReceiveAd : " + errorMessage, this, AdManager.DebugType.WARNING);

		// Failure is reported only for a pending request; a failure after a hide is only logged.
		if (bannerAdRequested)
		{
			bannerAdRequested = false;
			bannerAdLoaded = false;
			OnBannerAd_Fail();
		}
	}

	// a banner opens a full screen view when it is touched
	protected void OnPresentScreen()
	{
		AdManager.DebugLog("OnPresentScreen", this, AdManager.DebugType.LOG);
		OnAd_Clicked();
	}

	protected void OnDismissScreen()
	{
		AdManager.DebugLog("OnDismissScreen", this, AdManager.DebugType.LOG);
	}

	protected void OnLeaveApplication()
	{
		AdManager.DebugLog("OnLeaveApplication", this, AdManager.DebugType.LOG);
	}

	protected void OnAdShown()
	{
		AdManager.DebugLog("OnAdShown", this, AdManager.DebugType.LOG);
		// Keeps the displayed flag in step with shows the plugin makes itself, which HideBannerAd
		// relies on.
		bannerAdDisplayed = true;
	}

	protected void OnAdHidden()
	{
		AdManager.DebugLog("OnAdHidden", this, AdManager.DebugType.LOG);
		bannerAdDisplayed = false;
	}

	#endregion

	//----
	#region Plugin events handler (interstitial)

	protected void OnReceiveAdInterstitial()
	{
		AdManager.DebugLog("OnReceiveAdInterstitial", this, AdManager.DebugType.LOG);

		// The interstitial is shown only if still requested, so one received after a cancel stays
		// hidden.
		if (interstitialAdRequested)
		{
			interstitialAdRequested = false;
			ShowInterstitialAd_Derived();
			interstitialAdDisplayed = true;
			OnIntersticialAd_Success();
		}
	}

	protected void OnFailedToReceiveAdInterstitial(string errorMessage)
	{
		AdManager.DebugLog("OnFailedToReceiveAdInterstitial : " + errorMessage, this, AdManager.DebugType.WARNING);

		if (interstitialAdRequested)
		{
			interstitialAdRequested = false;
			OnIntersticialAd_Fail();
		}
	}

	protected void OnPresentScreenInterstitial()
	{
		AdManager.DebugLog("OnPresentScreenInterstitial", this, AdManager.DebugType.LOG);
	}

	// the interstitial is closed
	protected void OnDismissScreenInterstitial()
	{
		AdManager.DebugLog("OnDismissScreenInterstitial", this, AdManager.DebugType.LOG);

		// The dismiss counts only for an interstitial this class showed.
		if (interstitialAdDisplayed)
		{
			interstitialAdDisplayed = false;
			OnIntersticialAd_Done();
		}
	}

	// the interstitial was touched and opened its link outside the application
	protected void OnLeaveApplicationInterstitial()
	{
		AdManager.DebugLog("OnLeaveApplicationInterstitial", this, AdManager.DebugType.LOG);
		OnAd_Clicked();
	}

	#endregion
}
