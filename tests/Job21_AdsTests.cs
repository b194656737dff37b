/*
 * Drives AdManager against the test's ad server, with an AdProviderMMC set as adProvider_TorsaLix
 * and an AdProviderAdmob, and checks which provider shows a banner or interstitial. The server
 * first gives the provider cascade (ADNETWORKS) and then creatives (PUB), which are drawn through
 * OnGUI, and clicks are reported back (CLICK). The counters shown, failed and done follow the
 * manager's display events. The tests compare them with the server requests, the drawn rects, the
 * cascade stored in PlayerPrefs and the level load that follows the launch interstitial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdServer;
using UnityEngine;
using Xunit;

public class Job21_AdsTests : ServerTest
{
	const string CascadeKey = AdManager.AD_PROVIDER_CASCADE_PLAYERPREFS;
	/// <summary>
	/// Counts of OnAdDisplaySuccess, OnAdDisplayFail and OnAdDisplayDone, hooked up in BuildAds.
	/// </summary>
	int shown, failed, done;

	static void RunFor(float gameSeconds)
	{
		// Time.time is game time, so this waits on frames run by RunUntil, not on the wall clock.
		float end = Time.time + gameSeconds;
		RunUntil(() => Time.time >= end);
	}

	AdManager BuildAds()
	{
		// Every object is built inactive and activated only once its fields are set, so the
		// components start with their references in place. The MMC provider holds three ad
		// components: one interstitial and a current and a next banner.
		GameObject go = Inactive("AdManager");
		AdManager manager = go.AddComponent<AdManager>();
		go.AddComponent<AdClickTracker_MMC>();
		manager.applicationNameOnServer = "WallBreaker";
		GameObject mmcGo = Inactive("AdProviderMMC");
		AdProviderMMC mmc = mmcGo.AddComponent<AdProviderMMC>();
		mmc.intersticialAd = mmcGo.AddComponent<AdProviderMMC_Ad>();
		mmc.bannerAd_Current = mmcGo.AddComponent<AdProviderMMC_Ad>();
		mmc.bannerAd_Next = mmcGo.AddComponent<AdProviderMMC_Ad>();
		GameObject admobGo = Inactive("AdProviderAdmob");
		manager.adProvider_TorsaLix = mmc;
		manager.adProvider_AdMob = admobGo.AddComponent<AdProviderAdmob>();
		go.SetActive(true);
		mmcGo.SetActive(true);
		admobGo.SetActive(true);
		manager.OnAdDisplaySuccess += () => shown++;
		manager.OnAdDisplayFail += () => failed++;
		manager.OnAdDisplayDone += () => done++;
		return manager;
	}

	static Ad Banner(string placement, AdManager.BannerAdPositionLayout layout = AdManager.BannerAdPositionLayout.Bottom_Centered, AdManager.BannerAdType type = AdManager.BannerAdType.NONE)
	{
		GameObject go = Inactive(placement);
		Ad ad = go.AddComponent<Ad>();
		ad.adPlacementName = placement;
		ad.adSize = new Vector2(320, 50);
		ad.bannerAdPositionLayout = layout;
		ad.preferredBannerType = type;
		go.SetActive(true);
		return ad;
	}

	static AdIntersticielLaunch Launch()
	{
		// Level 1 is registered with an empty loader, so the launch interstitial has a level to
		// move on to.
		EngineHost.RegisterLevel(1, () => { });
		GameObject go = Inactive("Launch");
		AdIntersticielLaunch launch = go.AddComponent<AdIntersticielLaunch>();
		launch.adPlacementName = "Launch";
		launch.bannerAdPositionLayout = AdManager.BannerAdPositionLayout.Middle_Centered;
		go.SetActive(true);
		return launch;
	}

	// The ad server's creatives drawn in the last OnGUI pass.
	static List<EngineHost.GuiRecord> Drawn()
	{
		// Filtering on the creative width keeps only the server's ads and leaves out other
		// textures such as the loading icon.
		return EngineHost.Gui.Where(r => r.kind == "DrawTexture" && r.texture != null && r.texture.width == StandInServer.CreativeWidth).ToList();
	}

	/// <summary>
	/// On a 1024×768 screen, (1024 − 320) / 2 = 352 and 768 − 50 = 718 put the banner at the bottom
	/// centre. (1024 − 640) / 2 = 192 and (768 − 100) / 2 = 334 centre the interstitial.
	/// </summary>
	static readonly Rect BannerRect = new Rect(352, 718, 320, 50);
	static readonly Rect InterstitialRect = new Rect(192, 334, 640, 100);

	[Fact]
	public void BannerThenLaunchInterstitialFromTheAdServer()
	{
		server.AdNetworks = new List<string> { "TORSALIX", "ADMOB" };
		server.AdDisplayTime = 30f;
		BuildAds();
		Texture2D icon = new Texture2D(16, 16) { name = "loading" };
		GameObject indicatorGo = Inactive("Loading");
		AdLoadingIndicator indicator = indicatorGo.AddComponent<AdLoadingIndicator>();
		indicator.texturesLoadingIcon = new[] { icon };
		indicatorGo.SetActive(true);
		Banner("Menu Banner");
		EngineHost.RunFrames(2);
		// The loading icon is drawn while the first ad is awaited, and the indicator is destroyed
		// once the banner shows.
		Assert.Contains(EngineHost.Gui, r => r.texture == icon);

		Assert.True(RunUntil(() => Drawn().Count > 0));
		EngineHost.GuiRecord banner = Drawn().Single();
		Assert.Equal(BannerRect, banner.rect);
		Assert.Equal(StandInServer.CreativeHeight, banner.texture.height);
		RecordedRequest pub = server.RequestsWithAction("PUB")[0];
		// The space in the placement name is sent as an underscore, and the ad size and the screen
		// width go along with the request.
		Assert.Equal(("WallBreaker", "Menu_Banner", "320", "50", "1024", "w"),
			(pub.Query["Sid"], pub.Query["Pid"], pub.Query["Pwa"], pub.Query["Pha"], pub.Query["Dw"], pub.Query["nwt"]));
		Assert.Single(server.RequestsWithAction("ADNETWORKS"));
		Assert.True(indicator == null);
		Assert.DoesNotContain(EngineHost.Gui, r => r.texture == icon);
		Assert.Equal(0, failed);

		// Clicking the banner opens the landing page and reports the click with the provider and
		// the placement.
		EngineHost.QueueClick(banner.center);
		EngineHost.RunFrame();
		Assert.StartsWith("http://" + StandInServer.AdsHost + StandInServer.LandingPath + "?Ad=", EngineHost.lastOpenedURL);
		Assert.True(RunUntil(() => server.RequestsWithAction("CLICK").Count > 0));
		RecordedRequest click = server.RequestsWithAction("CLICK")[0];
		Assert.Equal(("TORSALIX", "Menu_Banner"), (click.Query["AdNetwork"], click.Query["Pid"]));

		// With a shorter display time, the launch interstitial hands over to level 1 about two
		// seconds after it appears; its PUB request asks for the full 1024×768 screen.
		server.AdDisplayTime = 2f;
		Launch();
		Assert.True(RunUntil(() => Drawn().Any(r => r.rect == InterstitialRect)));
		float shownAt = Time.time;
		Assert.Equal("TORSALIX,ADMOB", PlayerPrefs.GetString(CascadeKey));
		pub = server.RequestsWithAction("PUB").Last();
		Assert.Equal(("Launch", "1024", "768"), (pub.Query["Pid"], pub.Query["Pwa"], pub.Query["Pha"]));
		Assert.Equal(0, Application.loadedLevel);

		Assert.True(RunUntil(() => Application.loadedLevel == 1));
		Assert.True(done > 0);
		Assert.InRange(Time.time - shownAt, 2f, 2.5f);
		EngineHost.RunFrame();
		Assert.DoesNotContain(Drawn(), r => r.rect == InterstitialRect);
		Assert.Equal(0, failed);
		AssertNoErrors();
	}

	[Fact]
	public void BannerReplacedByTheNextOneWhenItsDisplayTimeEnds()
	{
		server.AdDisplayTime = 2f;
		BuildAds();
		Banner("Menu");
		Assert.True(RunUntil(() => Drawn().Count > 0));
		Texture first = Drawn()[0].texture;
		// After the third PUB request and half a second more, exactly one banner is drawn, in the
		// same place, with a different texture.
		Assert.True(RunUntil(() => server.RequestsWithAction("PUB").Count == 3));
		RunFor(0.5f);
		EngineHost.GuiRecord next = Drawn().Single();
		Assert.NotSame(first, next.texture);
		Assert.Equal(BannerRect, next.rect);
		Assert.Equal(0, failed);
	}

	[Fact]
	public void CascadeFromServerKeptAndAdMobUsedWhenItComesFirst()
	{
		server.AdNetworks = new List<string> { "ADMOB", "TORSALIX" };
		BuildAds();
		Ad menu = Banner("Menu");
		Assert.True(RunUntil(() => Drawn().Count > 0));
		RunFor(0.5f);
		// The first banner still comes from the ad server and the cascade is not yet stored. When
		// the second banner is asked for, the AdMob-first cascade is stored and AdMob shows it
		// with the requested type and layout. No more PUB requests go out after that.
		Assert.False(PlayerPrefs.HasKey(CascadeKey));
		int pubs = server.RequestsWithAction("PUB").Count;

		menu.gameObject.SetActive(false);
		Banner("Game", AdManager.BannerAdPositionLayout.Top_Right, AdManager.BannerAdType.Tablets_IAB_Banner_468x60);
		AdmobAd admob = AdmobAd.Instance();
		Assert.True(RunUntil(() => admob.bannerVisible));
		Assert.Equal("ADMOB,TORSALIX", PlayerPrefs.GetString(CascadeKey));
		Assert.Equal((AdmobAd.BannerAdType.IAB_Banner_468x60, AdmobAd.AdLayout.Top_Right), (admob.bannerType, admob.bannerLayout));
		Assert.Empty(Drawn());
		Assert.Equal(pubs, server.RequestsWithAction("PUB").Count);

		admob.ClickBannerAd();
		Assert.True(RunUntil(() => server.RequestsWithAction("CLICK").Count > 0));
		RecordedRequest click = server.RequestsWithAction("CLICK")[0];
		Assert.Equal(("ADMOB", "Game", "WallBreaker"), (click.Query["AdNetwork"], click.Query["Pid"], click.Query["Sid"]));
		Assert.Equal(0, failed);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void FailingProviderFallsBackToTheNextInTheCascade(bool serverDown)
	{
		// Here the stored cascade puts a failing provider first. Whether the server answers NO_AD
		// or fails outright, AdMob shows the banner, and this counts as a success, not a failure.
		PlayerPrefs.SetString(CascadeKey, "TORSALIX,ADMOB");
		server.PubError = "NO_AD";
		server.FailAds = serverDown;
		BuildAds();
		Banner("Menu");
		Assert.True(RunUntil(() => AdmobAd.Instance().bannerVisible));
		Assert.NotEmpty(server.RequestsWithAction("PUB"));
		Assert.Empty(Drawn());
		Assert.True(shown > 0);
		Assert.Equal(0, failed);
	}

	[Fact]
	public void FailedInterstitialAskedAgainFallsBackToTheNextInTheCascade()
	{
		PlayerPrefs.SetString(CascadeKey, "TORSALIX,ADMOB");
		server.PubError = "NO_AD";
		BuildAds();
		GameObject go = Inactive("Pause");
		go.AddComponent<AdIntersticiel>().adPlacementName = "Pause";
		go.SetActive(true);
		// The first attempt fails once. Showing the placement again goes straight to AdMob, with
		// no new PUB request and no second failure.
		Assert.True(RunUntil(() => failed > 0));
		int pubs = server.RequestsWithAction("PUB").Count;

		go.SetActive(false);
		go.SetActive(true);
		Assert.True(RunUntil(() => AdmobAd.Instance().interstitialShowing));
		Assert.Equal(pubs, server.RequestsWithAction("PUB").Count);
		Assert.Equal(1, failed);
	}

	[Theory]
	[InlineData("noInternet")]
	[InlineData("noMorePubs")]
	[InlineData("defaultProviderFailed")]
	public void NoAdRequestedOnceTheSystemFailedOrNoMorePubs(string reason)
	{
		// No internet and a failing default provider both end in a failure event, while the
		// no-more-pubs flag ends in a done event; only the failing-provider case reaches the
		// server. Afterwards the launch interstitial loads level 1 within 0.1 s, with no new
		// requests and no drawn ads.
		if (reason == "noInternet")
			EngineHost.internetReachability = NetworkReachability.NotReachable;
		if (reason == "noMorePubs")
			PlayerPrefs.SetInt(AdManager.NO_MORE_PUBS, 1);
		server.PubError = "NO_AD";
		BuildAds();
		Banner("Menu");
		Assert.True(RunUntil(() => failed + done > 0));
		RunFor(1f);
		Assert.Equal((reason != "noMorePubs", reason == "noMorePubs"), (failed > 0, done > 0));
		int requests = server.Requests.Count;
		Assert.Equal(reason == "defaultProviderFailed", requests > 0);

		float launchedAt = Time.time;
		Launch();
		Assert.True(RunUntil(() => Application.loadedLevel == 1));
		Assert.True(Time.time - launchedAt < 0.1f);
		Assert.Equal(requests, server.Requests.Count);
		Assert.Empty(Drawn());
	}
}
