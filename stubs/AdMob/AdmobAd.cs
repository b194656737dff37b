// Stand-in for the AdMob Unity plug-in: AdmobAd. No ad network and no real ad: loads answer through AdmobAdAgent's events on the next frame, received while the internet is reachable, failed when not.
using UnityEngine;

public class AdmobAd
{
    public enum AdLayout { Top_Centered, Top_Left, Top_Right, Bottom_Centered, Bottom_Left, Bottom_Right, Middle_Centered, Middle_Left, Middle_Right }

    public enum BannerAdType { SmartBanner, Banner_320x50, IAB_MRect_300x250, IAB_Banner_468x60, IAB_Leaderboard_728x90, IAB_Skyscraper_160x600 }

    public const string NoNetworkError = "NETWORK_ERROR";

    static AdmobAd mInstance;
    AdmobAdAgent mAgent;

    // State a host can read.
    public bool bannerLoaded { get; private set; }
    public bool bannerVisible { get; private set; }
    public BannerAdType bannerType { get; private set; }
    public AdLayout bannerLayout { get; private set; }
    public bool interstitialLoaded { get; private set; }
    public bool interstitialShowing { get; private set; }

    public static AdmobAd Instance()
    {
        if (mInstance == null) mInstance = new AdmobAd();
        mInstance.EnsureAgent();
        return mInstance;
    }

    void EnsureAgent()
    {
        if (mAgent != null) return;
        // First use, or the agent's object was destroyed (engine reset): start over.
        bannerLoaded = bannerVisible = interstitialLoaded = interstitialShowing = false;
        GameObject go = new GameObject("AdmobAdAgent");
        Object.DontDestroyOnLoad(go);
        mAgent = go.AddComponent<AdmobAdAgent>();
    }

    static bool Reachable { get { return Application.internetReachability != NetworkReachability.NotReachable; } }

    public void LoadInterstitialAd(bool hide = false)
    {
        EnsureAgent();
        mAgent.Post(() =>
        {
            if (!Reachable) { interstitialLoaded = false; AdmobAdAgent.FireFailedToReceiveAdInterstitial(NoNetworkError); return; }
            interstitialLoaded = true;
            AdmobAdAgent.FireReceiveAdInterstitial();
            if (!hide) PresentInterstitial();
        });
    }

    public void ShowInterstitialAd()
    {
        EnsureAgent();
        mAgent.Post(() => { if (interstitialLoaded && !interstitialShowing) PresentInterstitial(); });
    }

    // The stand-in has nothing to show: the interstitial's screen opens and closes on the next frame.
    void PresentInterstitial()
    {
        interstitialLoaded = false;
        interstitialShowing = true;
        AdmobAdAgent.FirePresentScreenInterstitial();
        mAgent.Post(() => { interstitialShowing = false; AdmobAdAgent.FireDismissScreenInterstitial(); });
    }

    public void LoadBannerAd(BannerAdType adType, AdLayout layout, Vector2 offset, bool hide = false)
    {
        EnsureAgent();
        bannerType = adType;
        bannerLayout = layout;
        mAgent.Post(() =>
        {
            if (!Reachable) { bannerLoaded = false; AdmobAdAgent.FireFailedToReceiveAd(NoNetworkError); return; }
            bannerLoaded = true;
            AdmobAdAgent.FireReceiveAd();
            if (!hide && !bannerVisible) { bannerVisible = true; AdmobAdAgent.FireAdShown(); }
        });
    }

    public void ShowBannerAd()
    {
        EnsureAgent();
        mAgent.Post(() => { if (bannerLoaded && !bannerVisible) { bannerVisible = true; AdmobAdAgent.FireAdShown(); } });
    }

    public void HideBannerAd()
    {
        EnsureAgent();
        mAgent.Post(() => { if (bannerVisible) { bannerVisible = false; AdmobAdAgent.FireAdHidden(); } });
    }

    public void RepositionBannerAd(AdLayout layout, int offsetX, int offsetY)
    {
        bannerLayout = layout;
    }

    // Host: a user taps the visible banner (its screen opens, the user leaves the app, comes back).
    public void ClickBannerAd()
    {
        EnsureAgent();
        mAgent.Post(() =>
        {
            if (!bannerVisible) return;
            AdmobAdAgent.FirePresentScreen();
            AdmobAdAgent.FireLeaveApplication();
            AdmobAdAgent.FireDismissScreen();
        });
    }
}
