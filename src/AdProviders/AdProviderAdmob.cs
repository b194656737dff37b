/*
 * Adapts the program's ad calls to the AdmobAd plugin. Each *_Derived override forwards to
 * AdmobAd.Instance(), and two mapping methods convert the program's banner position and size enums
 * into the plugin's own. SubscribeToPluginsEvents and UnsubscribeToPluginsEvents attach and detach
 * handlers on the static AdmobAdAgent events. GetAdProviderType tags this provider as ADMOB.
 */
using UnityEngine;

public class AdProviderAdmob : AdProviderNeatPlug
{
    // Use this for initialization
    public AdProviderAdmob ()
    {		
    }

	//----
	// Methods to implement 
	protected AdmobAd.AdLayout GetPluginAdLayout( AdManager.BannerAdPositionLayout bannerAdPositionLayout )
	{
		// Middle_Centered is the fallback: a layout value not matched by any case keeps this
		// default and is returned as Middle_Centered.
		AdmobAd.AdLayout adLayout = AdmobAd.AdLayout.Middle_Centered;
		switch ( bannerAdPositionLayout )
		{
		case AdManager.BannerAdPositionLayout.Bottom_Centered :
			adLayout = AdmobAd.AdLayout.Bottom_Centered;
			break;

		case AdManager.BannerAdPositionLayout.Bottom_Left :
			adLayout = AdmobAd.AdLayout.Bottom_Left;
			break;

		case AdManager.BannerAdPositionLayout.Bottom_Right :
			adLayout = AdmobAd.AdLayout.Bottom_Right;
			break;

		case AdManager.BannerAdPositionLayout.Middle_Centered :
			adLayout = AdmobAd.AdLayout.Middle_Centered;
			break;

		case AdManager.BannerAdPositionLayout.Middle_Left :
			adLayout = AdmobAd.AdLayout.Middle_Left;
			break;

		case AdManager.BannerAdPositionLayout.Middle_Right :
			adLayout = AdmobAd.AdLayout.Middle_Right;
			break;

		case AdManager.BannerAdPositionLayout.Top_Centered :
			adLayout = AdmobAd.AdLayout.Top_Centered;
			break;

		case AdManager.BannerAdPositionLayout.Top_Left :
			adLayout = AdmobAd.AdLayout.Top_Left;
			break;

		case AdManager.BannerAdPositionLayout.Top_Right :
			adLayout = AdmobAd.AdLayout.Top_Right;
			break;

		default:
			break;
		}
		return adLayout;
	}

	/// <summary>
	/// Maps each of the six size types one-to-one to the plugin's type. Any unlisted value falls
	/// back to SmartBanner.
	/// </summary>
	protected AdmobAd.BannerAdType GetPluginAdBannerType( AdProviderNeatPlug.BannerAdType bannerAdType )
	{
		// Right now, works the same for Android and iOS
		switch ( bannerAdType )
		{
		case AdProviderNeatPlug.BannerAdType.Universal_SmartBanner :
			return AdmobAd.BannerAdType.SmartBanner;
			
		case AdProviderNeatPlug.BannerAdType.Universal_Banner_320x50 :
			return AdmobAd.BannerAdType.Banner_320x50;
			
		case AdProviderNeatPlug.BannerAdType.Tablets_IAB_MRect_300x250 :
			return AdmobAd.BannerAdType.IAB_MRect_300x250;
			
		case AdProviderNeatPlug.BannerAdType.Tablets_IAB_Banner_468x60 :
			return AdmobAd.BannerAdType.IAB_Banner_468x60;
			
		case AdProviderNeatPlug.BannerAdType.Tablets_IAB_LeaderBoard_728x90 :
			return AdmobAd.BannerAdType.IAB_Leaderboard_728x90;
			
		case AdProviderNeatPlug.BannerAdType.Tablets_IAB_SkyScraper_160x600 :
			return AdmobAd.BannerAdType.IAB_Skyscraper_160x600;

		default:
			return AdmobAd.BannerAdType.SmartBanner;
		}
	}

	/// <summary>
	/// Accepts exactly the six sizes that GetPluginAdBannerType maps explicitly and rejects any
	/// other value. The two switches must list the same cases, or a size reported as available
	/// would silently load as a SmartBanner.
	/// </summary>
	protected override bool IsBannerAdTypeAvailable( AdProviderNeatPlug.BannerAdType bannerAdType )
	{
		// Right now, works the same for Android and iOS
		switch ( bannerAdType )
		{
		case AdProviderNeatPlug.BannerAdType.Universal_SmartBanner :
			return true;
			
		case AdProviderNeatPlug.BannerAdType.Universal_Banner_320x50 :
			return true;
			
		case AdProviderNeatPlug.BannerAdType.Tablets_IAB_MRect_300x250 :
			return true;
			
		case AdProviderNeatPlug.BannerAdType.Tablets_IAB_Banner_468x60 :
			return true;
			
		case AdProviderNeatPlug.BannerAdType.Tablets_IAB_LeaderBoard_728x90 :
			return true;
			
		case AdProviderNeatPlug.BannerAdType.Tablets_IAB_SkyScraper_160x600 :
			return true;
			
		default:
			return false;
		}
	}

	protected override void LoadInterstitialAd_Derived(bool hide = false)
    {
		// The hide flag goes straight to the plugin; no state about the interstitial is kept in
		// this class.
		AdmobAd.Instance().LoadInterstitialAd(hide);
    }

	protected override void ShowInterstitialAd_Derived()
	{
		AdmobAd.Instance().ShowInterstitialAd();
	}

	protected override void Init_Derived()
	{
		// The returned instance is discarded; the call is made only for its effect of obtaining
		// the plugin singleton during initialization.
		AdmobAd.Instance();
	}
    
    /// <summary>
    /// The events are static, so these handlers stay attached until UnsubscribeToPluginsEvents
    /// removes them. By C# delegate rules, subscribing twice without unsubscribing would invoke
    /// each handler twice per event. Each of the twelve += lines here has a matching -= there.
    /// </summary>
    protected override void SubscribeToPluginsEvents()
    {
        // used to communicate with AdManager / Get Ad states from plugin
        AdmobAdAgent.OnReceiveAd += OnReceiveAd;
        AdmobAdAgent.OnFailedToReceiveAd += OnFailedToReceiveAd;
        AdmobAdAgent.OnPresentScreen += OnPresentScreen;
        AdmobAdAgent.OnDismissScreen += OnDismissScreen;
        AdmobAdAgent.OnLeaveApplication += OnLeaveApplication;
        
		AdmobAdAgent.OnReceiveAdInterstitial += OnReceiveAdInterstitial;
		AdmobAdAgent.OnFailedToReceiveAdInterstitial += OnFailedToReceiveAdInterstitial;
		AdmobAdAgent.OnPresentScreenInterstitial += OnPresentScreenInterstitial;
		AdmobAdAgent.OnDismissScreenInterstitial += OnDismissScreenInterstitial;
		AdmobAdAgent.OnLeaveApplicationInterstitial += OnLeaveApplicationInterstitial;
		// OnAdShown and OnAdHidden have no separate banner and interstitial variants, unlike the
		// events above.
		AdmobAdAgent.OnAdShown += OnAdShown;
		AdmobAdAgent.OnAdHidden += OnAdHidden;
    }
    
    protected override void UnsubscribeToPluginsEvents()
    {
        AdmobAdAgent.OnReceiveAd -= OnReceiveAd;
        AdmobAdAgent.OnFailedToReceiveAd -= OnFailedToReceiveAd;
        AdmobAdAgent.OnPresentScreen -= OnPresentScreen;
        AdmobAdAgent.OnDismissScreen -= OnDismissScreen;
        AdmobAdAgent.OnLeaveApplication -= OnLeaveApplication;
        
		AdmobAdAgent.OnReceiveAdInterstitial -= OnReceiveAdInterstitial;
		AdmobAdAgent.OnFailedToReceiveAdInterstitial -= OnFailedToReceiveAdInterstitial;
		AdmobAdAgent.OnPresentScreenInterstitial -= OnPresentScreenInterstitial;
		AdmobAdAgent.OnDismissScreenInterstitial -= OnDismissScreenInterstitial;
		AdmobAdAgent.OnLeaveApplicationInterstitial -= OnLeaveApplicationInterstitial;
		AdmobAdAgent.OnAdShown -= OnAdShown;
		AdmobAdAgent.OnAdHidden -= OnAdHidden;
    }
    
    protected override void LoadBannerAd_Derived( BannerAdType adType, AdManager.BannerAdPositionLayout layout, int offsetX = 0, int offsetY = 0, bool hide = false )
    {
		// Both enums are translated before the call, and the integer offsets are packed into a
		// Vector2: offsetX 10 and offsetY -5 become (10, -5).
		AdmobAd.Instance().LoadBannerAd( GetPluginAdBannerType(adType), GetPluginAdLayout(layout), new Vector2( offsetX , offsetY ), hide );
    }
    
    protected override void ShowBannerAd_Derived()
    {
		AdmobAd.Instance().ShowBannerAd();
    }
    
	protected override void HideBannerAd_Derived()
	{
		AdmobAd.Instance().HideBannerAd();
	}
	
    protected override bool RepositionBannerAd_Derived(AdManager.BannerAdPositionLayout layout, int offsetX = 0, int offsetY = 0 )
    {
		// Unlike LoadBannerAd, the plugin's reposition call takes the offsets as separate
		// integers. The method returns true regardless, since no result is read back from the
		// plugin.
		AdmobAd.Instance().RepositionBannerAd( GetPluginAdLayout(layout), offsetX, offsetY );
		return true;
    }
    
    protected override AdManager.AdProviderType GetAdProviderType()
    {
		// IAdProvider's callbacks pass this value to AdManager to identify which provider raised
		// an event.
		return AdManager.AdProviderType.ADMOB;
    }
}
