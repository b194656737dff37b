/*
 * Routes ad requests from Ad placement components to one of several IAdProvider instances, kept as
 * a persistent singleton. The provider is chosen by an index into an ordered cascade list, and the
 * TORSALIX provider is used once the index runs past the list. A coroutine fetches a new cascade
 * as XML from the ad server at startup and then periodically. The result is parked in
 * adProviderCascadeLoaded until a request from a different Ad swaps it in and saves it to
 * PlayerPrefs. Providers report back through AdDisplaySuccess, the fail methods, AdDisplayDone and
 * AdClicked, and failures either advance the index or mark the whole system failed for a retry
 * period. Update turns unanswered requests into failures, and a PlayerPrefs flag turns all ads
 * off.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

public class AdManager : MonoBehaviour_CustomBase
{
	/// <summary>
	/// Chooses which Unity log call DebugLog uses: Debug.Log, Debug.LogWarning or Debug.LogError.
	/// </summary>
	public enum DebugType
	{
		LOG,
		WARNING,
		ERROR
	}

	/// <summary>
	/// Every request URL starts with this base, followed by "?Action=" and one of the action values
	/// below.
	/// </summary>
	public const string baseURL = "http://www.ads-server.example/ads/";

	/// <summary>
	/// Action values for the provider-list fetch, the ad fetch and the click-tracking request.
	/// </summary>
	protected const string REQUEST_ACTION_AD_PROVIDERS = "ADNETWORKS";
	protected const string REQUEST_ACTION_AD = "PUB";
	protected const string REQUEST_ACTION_CLICK_TRACK = "CLICK";

	/// <summary>
	/// Sent as the Sid parameter of every request, and empty unless set on the component.
	/// </summary>
	public string applicationNameOnServer = string.Empty;
	public string applicationVersionOnServer = "1.0";
	public bool useAdProviderListRequest = true;
	/// <summary>
	/// Starting at -100 means that, with the default 3600 s period, Update's first periodic refetch
	/// happens at about 3500 s; Start has already launched one fetch.
	/// </summary>
	protected float lastTimeAdNetworksListWasRequested = -100.0f;
	public float adNetworksRequestPeriodInSeconds = 3600.0f;
	/// <summary>
	/// Seconds the fetch coroutine polls the WWW, in 0.1 s steps, before it ignores the response.
	/// </summary>
	public float limitTimeForAdNetworksRequest = 5.0f;

	/// <summary>
	/// Update counts a pending request as failed once Time.time passes the request time plus these
	/// durations.
	/// </summary>
	protected const float adIntersticielRequestTimeoutDuration = 10.0f;
	protected const float adBannerRequestTimeoutDuration = 10.0f;

	public enum AdProviderType
	{
		TORSALIX,
		ADMOB,
		MILLENNIAL,
		INMOBI,
		SAMSUNGADHUB
	}
	/// <summary>
	/// PlayerPrefs key holding the cascade as comma-separated enum names.
	/// </summary>
	public const string AD_PROVIDER_CASCADE_PLAYERPREFS = "AD_PROVIDER_CASCADE_PLAYERPREFS";
	public const AdProviderType defaultAdProviderType = AdProviderType.TORSALIX;

	/// <summary>
	/// Set by the first Awake; later instances remove themselves.
	/// </summary>
	private static AdManager _manager;
	public static AdManager manager
	{
		get
		{
			return _manager;
		}
		private set
		{
			_manager = value;
		}
	}

	public bool debug = false;

	/// <summary>
	/// Prints only when no manager exists yet or the manager's debug flag is on, prefixed with the
	/// component's names, or "AdManager Static", and Time.time formatted as "00.00".
	/// </summary>
	public static void DebugLog(string debugString, Component comp = null, DebugType debugType = DebugType.LOG)
	{
		if (manager == null || manager.debug)
		{
			string timeSinceStart = Time.time.ToString("00.00");
			string toPrint;
			if (comp != null)
			{
				toPrint = comp.gameObject.name + "(" + comp.name + ") " + timeSinceStart + ": " + debugString;
			}
			else
			{
				toPrint = "AdManager Static " + timeSinceStart + " : " + debugString;
			}
			switch (debugType)
			{
				case DebugType.LOG:
					Debug.Log(toPrint);
					break;
				case DebugType.WARNING:
					Debug.LogWarning(toPrint);
					break;
				case DebugType.ERROR:
					Debug.LogError(toPrint);
					break;
				default:
					Debug.Log(toPrint);
					break;
			}
		}
	}

	/// <summary>
	/// Raised only for callbacks from the current provider, except OnAdDisplayFail and
	/// OnAdDisplayDone, which the Display methods also raise directly when ads are off or the
	/// system has failed.
	/// </summary>
	public event Action OnAdDisplaySuccess;
	public event Action OnAdDisplayFail;
	public event Action OnAdDisplayDone;
	public event Action OnAdClicked;

	private bool _adManagerInitialized = false;
	public bool adManagerInitialized
	{
		get
		{
			return _adManagerInitialized;
		}
		protected set
		{
			_adManagerInitialized = value;
		}
	}
	/// <summary>
	/// Cascade fetched from the server, held here until a Display call from a new origin copies it
	/// into adProviderCascade; it is cleared at the start of each fetch.
	/// </summary>
	protected List<AdProviderType> adProviderCascadeLoaded;
	private bool _adIntersticielRequested = false;
	private bool _adBannerRequested = false;
	[HideInInspector]
	public Ad lastAdRequestFrom;
	protected bool _adSystemFailed = false;
	/// <summary>
	/// Position in adProviderCascade; a negative value or one at or past Count selects the default
	/// provider.
	/// </summary>
	protected int adProviderIndex = 0;
	public List<AdProviderType> adProviderCascade;
	protected float adIntersticielRequestTimeoutTime = -100.0f;
	protected float adBannerRequestTimeoutTime = -100.0f;

	public IAdProvider adProvider_TorsaLix;
	public IAdProvider adProvider_AdMob;
	public IAdProvider adProvider_Millenial;
	public IAdProvider adProvider_InMobi;
	public IAdProvider adProvider_SamsungAdHub;

	/// <summary>
	/// Time of the last false-to-true change of adSystemFailed; the getter stays failed until
	/// adSystemFailRetryPeriod seconds after it.
	/// </summary>
	protected float lastTimeAdSystemFailed = -100.0f;
	public float adSystemFailRetryPeriod = 600.0f;

	public enum BannerAdType
	{
		NONE,
		Universal_SmartBanner,
		Universal_Banner_320x50,
		Tablets_IAB_MRect_300x250,
		Tablets_IAB_Banner_468x60,
		Tablets_IAB_LeaderBoard_728x90,
		Tablets_IAB_SkyScraper_160x600
	}

	public enum BannerAdPositionLayout
	{
		Top_Centered,
		Top_Left,
		Top_Right,
		Bottom_Centered,
		Bottom_Left,
		Bottom_Right,
		Middle_Centered,
		Middle_Left,
		Middle_Right
	}

	/// <summary>
	/// Destroy(this) removes only the duplicate component, not its game object.
	/// </summary>
	protected virtual void Awake()
	{
		if(manager == null)
		{
			manager = this;
			DontDestroyOnLoad(this.gameObject);
		}
		else
		{
			Debug.LogError("More than one AdManager, destroying this one.");
			Destroy (this);
			return;
		}
	}

	/// <summary>
	/// Network type: "n" no connection, "c" carrier data, "w" local network. Lang takes the first
	/// two letters of the SystemLanguage name in upper case, so French gives "FR".
	/// </summary>
	protected string GetCommonServerRequestParameters()
	{
		string nwt = string.Empty;
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			nwt = "n";
		}
		else if(Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
		{
			nwt = "c";
		}
		else if(Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
		{
			nwt = "w";
		}
		
		string pf = string.Empty;
		pf = "ANDROID";
		if (string.IsNullOrEmpty(pf))
		{
			pf = "UNKNOWN";
		}
		
		string commonServerRequest = "Sid=" + applicationNameOnServer +
			"&V=" + applicationVersionOnServer +
			"&SupCat=App" +
			"&pf=" + pf +
			"&UDID=" + SystemInfo.deviceUniqueIdentifier +
			"&Lang=" + Application.systemLanguage.ToString().Substring(0,2).ToUpper() +
			"&Key=YOUR_SERVER_KEY" +
			"&nwt=" + nwt;
		return commonServerRequest;
	}

	/// <summary>
	/// Always carries the screen size. When an Ad is requesting, it also carries that Ad's rounded
	/// pixel size and its placement name with spaces turned to underscores, so "Main Menu" becomes
	/// "Main_Menu".
	/// </summary>
	protected string GetBannerAdSpecificServerRequestParameters()
	{
		string bannerAdSpecificServerRequest = "Dw=" + Screen.width.ToString() +
			"&Dh=" + Screen.height.ToString() + 
			"&Fmt=Pix_URL";
		
		if (lastAdRequestFrom != null)
		{
			Vector2 bannerAdPixelSize = lastAdRequestFrom.GetPixelSize();
			
			bannerAdSpecificServerRequest +=
				"&Pwa=" + Mathf.RoundToInt(bannerAdPixelSize.x).ToString() +
				"&Pha=" + Mathf.RoundToInt(bannerAdPixelSize.y).ToString() + 
				"&Pid=" + lastAdRequestFrom.adPlacementName.Replace(' ', '_');
		}
		return bannerAdSpecificServerRequest;
	}

	/// <summary>
	/// Same shape as the banner parameters, but the size comes from the caller and the placement id
	/// is always "InGame".
	/// </summary>
	protected string GetInGameAdSpecificServerRequestParameters(int adWidth, int adHeight)
	{
		string bannerAdSpecificServerRequest = "Dw=" + Screen.width.ToString() +
			"&Dh=" + Screen.height.ToString() + 
				"&Fmt=Pix_URL";

			bannerAdSpecificServerRequest +=
				"&Pwa=" + adWidth.ToString() +
					"&Pha=" + adHeight.ToString() + 
					"&Pid=InGame";

		return bannerAdSpecificServerRequest;
	}

	/// <summary>
	/// The ad size sent is the full screen size.
	/// </summary>
	protected string GetIntersticialAdSpecificServerRequestParameters()
	{
		string intersticialAdSpecificServerRequest = "Dw=" + Screen.width.ToString() +
			"&Dh=" + Screen.height.ToString() +
			"&Pwa=" + Screen.width.ToString() +
			"&Pha=" + Screen.height.ToString() + 
			"&Fmt=Pix_URL";
		
		if (manager.lastAdRequestFrom != null)
		{
			intersticialAdSpecificServerRequest += "&Pid=" + lastAdRequestFrom.adPlacementName.Replace(' ', '_');
		}
		return intersticialAdSpecificServerRequest;
	}
	
	/// <summary>
	/// Each URL has the form baseURL + "?Action=" + action + "&amp;" + common parameters, plus
	/// "&amp;" + the format-specific parameters for ad and click requests.
	/// </summary>
	public string GetAdNetworksServerRequest()
	{
		return baseURL + "?Action=" + REQUEST_ACTION_AD_PROVIDERS + "&" + GetCommonServerRequestParameters();
	}
	
	public string GetBannerAdSpecificServerRequest()
	{
		return baseURL + "?Action=" + REQUEST_ACTION_AD + "&" + GetCommonServerRequestParameters() + "&" + GetBannerAdSpecificServerRequestParameters();
	}
	
	public string GetInGameAdSpecificServerRequest(int adWidth, int adHeight)
	{
		return baseURL + "?Action=" + REQUEST_ACTION_AD + "&" + GetCommonServerRequestParameters() + "&" + GetInGameAdSpecificServerRequestParameters(adWidth, adHeight);
	}

	public string GetIntersticialAdSpecificServerRequest()
	{
		return baseURL + "?Action=" + REQUEST_ACTION_AD + "&" + GetCommonServerRequestParameters() + "&" + GetIntersticialAdSpecificServerRequestParameters();
	}

	/// <summary>
	/// Reuses the banner parameters and adds AdNetwork set to the enum name of the current
	/// provider, for example "ADMOB".
	/// </summary>
	public string GetAdClickTrackServerRequest()
	{
		return baseURL + "?Action=" + REQUEST_ACTION_CLICK_TRACK + "&" + GetCommonServerRequestParameters() + "&" + GetBannerAdSpecificServerRequestParameters() + "&AdNetwork=" + currentProviderType.ToString();
	}

	/// <summary>
	/// Nothing is set up when ads are off. The saved cascade is loaded before adManagerInitialized
	/// is set, so the first provider chosen follows the persisted order. A Display call made before
	/// this point only records its origin, so that origin is asked to resend here.
	/// </summary>
	protected void Start()
	{
		DebugLog("noMorePubs : " + noMorePubs.ToString(), null, DebugType.LOG);

		if (!noMorePubs)
		{
			if (adProvider_TorsaLix != null)
			{
				adProvider_TorsaLix.Init();
			}
			if (adProvider_AdMob != null)
			{
				adProvider_AdMob.Init();
			}
			if (adProvider_Millenial != null)
			{
				adProvider_Millenial.Init();
			}
			if (adProvider_InMobi != null)
			{
				adProvider_InMobi.Init();
			}
			if (adProvider_SamsungAdHub != null)
			{
				adProvider_SamsungAdHub.Init();
			}
			LoadAdProviderCascadeFromPlayerPrefs();
			adManagerInitialized = true;

			if (lastAdRequestFrom != null)
			{
				lastAdRequestFrom.ForceResendAdRequest();
			}

			StartCoroutine(GetAdProvidersCascadeFromServer());
		}
	}
	
	/// <summary>
	/// The loaded list is cleared first, so a failed or timed-out fetch leaves it empty and the
	/// Display methods keep the current cascade. When there is no connection, the fetch only marks
	/// the system failed. If the WWW is not done within limitTimeForAdNetworksRequest, the response
	/// is dropped and the WWW disposed.
	/// </summary>
	protected IEnumerator GetAdProvidersCascadeFromServer()
	{
		if (useAdProviderListRequest && !noMorePubs)
		{
			if (adProviderCascadeLoaded == null)
			{
				adProviderCascadeLoaded = new List<AdProviderType>();
			}
			else
			{
				adProviderCascadeLoaded.Clear();
			}
			if (Application.internetReachability != NetworkReachability.NotReachable)
			{
				string adProvidersRequestUrl = GetAdNetworksServerRequest();

				DebugLog("Ad providers request url (" + adProvidersRequestUrl.Length + ") : " + adProvidersRequestUrl, null, DebugType.LOG);
				WWW wwwMain = new WWW(adProvidersRequestUrl);

				if (wwwMain == null)
				{
					DebugLog("... WWW NULL ...");
				}
				else
				{
					DebugLog("... WWW NOT NULL ...");
				}
				
				float adNetworksRequestStartTime = Time.time;
				while (!wwwMain.isDone && adNetworksRequestStartTime + limitTimeForAdNetworksRequest > Time.time)
				{
					yield return new WaitForSeconds(0.1f);
				}
				if (wwwMain.isDone)
				{

					DebugLog("... WWW returned..." + ((string.IsNullOrEmpty(wwwMain.error) && !string.IsNullOrEmpty(wwwMain.text))?wwwMain.text : "Chaine nulle ou vide"));
				}
				
				if (wwwMain.isDone)
				{
					// The body must contain "<Adnetworks>" and the document's last child must be
					// that element. Each Adnetwork child's text is parsed case-insensitively;
					// unknown names are skipped and duplicates kept. For example,
					// <Adnetworks><Adnetwork>admob</Adnetwork><Adnetwork>torsalix</Adnetwork></Adnetworks>
					// yields [ADMOB, TORSALIX].
					if(string.IsNullOrEmpty(wwwMain.error) && wwwMain.text.Contains("<Adnetworks>"))
					{
						DebugLog("Ad providers request NO ERROR: " + wwwMain.text, null, DebugType.LOG);
						XmlDocument xmlDoc = new XmlDocument();
						xmlDoc.XmlResolver = null;
						xmlDoc.LoadXml(wwwMain.text);

						if (xmlDoc!=null)
						{
							XmlNode node_AdNetworks = xmlDoc.LastChild;
							if (node_AdNetworks.Name == "Adnetworks")
							{
								for (int nodeIndex = 0; nodeIndex < node_AdNetworks.ChildNodes.Count; nodeIndex++)
								{
									XmlNode node_AdNetwork = node_AdNetworks.ChildNodes[nodeIndex];
									if (node_AdNetwork != null && node_AdNetwork.Name == "Adnetwork")
									{
										AdProviderType parsedType = AdProviderType.TORSALIX;
										if (TryParseAdProviderType(node_AdNetwork.InnerText, out parsedType))
										{
											adProviderCascadeLoaded.Add(parsedType);
										}
									}
								}
							}
							else
							{
								DebugLog("Ad providers request : no Adnetworks node found in " + wwwMain.text, null, DebugType.LOG);
							}
						}
					}
					else
					{
						if(string.IsNullOrEmpty(wwwMain.error) && !string.IsNullOrEmpty(wwwMain.text))
						{
							DebugLog("Ad providers request ERROR: text = " + wwwMain.text, null, DebugType.LOG);
						}
						else
						{
							DebugLog("Ad providers request ERROR: error = " + wwwMain.error, null, DebugType.LOG);
						}
					}
				}
				wwwMain.Dispose();
			}
			else
			{
				adSystemFailed = true;
			}
		}
	}

	/// <summary>
	/// Setting true stamps the deadline at Time.time plus 10 s; setting false leaves the old
	/// deadline, which is unused while the flag is off.
	/// </summary>
	protected bool adIntersticielRequested
	{
		get { return _adIntersticielRequested; }
		set 
		{
			if (value)
			{
				adIntersticielRequestTimeoutTime = Time.time + adIntersticielRequestTimeoutDuration;
			}
			_adIntersticielRequested = value;
		}
	}

	/// <summary>
	/// Same deadline rule as the interstitial flag, using the banner timeout.
	/// </summary>
	protected bool adBannerRequested
	{
		get { return _adBannerRequested; }
		set 
		{
			if (value)
			{
				adBannerRequestTimeoutTime = Time.time + adBannerRequestTimeoutDuration;
			}
			_adBannerRequested = value;
		}
	}

	/// <summary>
	/// Expired requests go through the same handlers as failures reported by a provider, passing
	/// currentProviderType so those handlers accept them. Timeouts use Time.time, which stops while
	/// Time.timeScale is 0. The periodic refetch uses realtimeSinceStartup.
	/// </summary>
	protected void Update()
	{
		if (adIntersticielRequested)
		{
			if (Time.time > adIntersticielRequestTimeoutTime)
			{
				adIntersticielRequested = false;
				AdIntersticielDisplayFail(currentProviderType);
			}
		}

		if (adBannerRequested)
		{
			if (Time.time > adBannerRequestTimeoutTime)
			{
				adBannerRequested = false;
				AdDisplayFail(currentProviderType);
			}
		}

		if(Time.realtimeSinceStartup > lastTimeAdNetworksListWasRequested + adNetworksRequestPeriodInSeconds)
		{
			DebugLog("Ad providers request was tried at lastTimeAdNetworksListWasRequested ( Time.realtimeSinceStartup ) : " + lastTimeAdNetworksListWasRequested.ToString() + "(" + Time.realtimeSinceStartup.ToString() + ") (period: " + adSystemFailRetryPeriod.ToString() + ")", null, DebugType.LOG);
			lastTimeAdNetworksListWasRequested = Time.realtimeSinceStartup;
			StartCoroutine(GetAdProvidersCascadeFromServer());
		}
	}

	/// <summary>
	/// A null origin is ignored. A new origin adopts any pending fetched cascade, then copies,
	/// clears and saves it, and restarts at index 0. The same origin keeps the index, so after a
	/// failure its next call tries the next provider. Before initialization, only the origin is
	/// recorded.
	/// </summary>
	public void DisplayInterstitialAd(Ad requestOrigin)
	{
		if (requestOrigin != null)
		{
			DebugLog("DisplayInterstitialAd from " + requestOrigin.name, null, DebugType.LOG);
			if (!noMorePubs && !adSystemFailed)
			{
				DebugLog("DisplayInterstitialAd from " + requestOrigin.name, null, DebugType.LOG);
				if (lastAdRequestFrom != requestOrigin)
				{
					if (adProviderCascadeLoaded != null && adProviderCascadeLoaded.Any())
					{
						adProviderCascade = new List<AdProviderType>(adProviderCascadeLoaded);
						adProviderCascadeLoaded.Clear();
						SaveAdProviderCascadeToPlayerPrefs();
					}
					adProviderIndex = 0;
				}
				lastAdRequestFrom = requestOrigin;
				if (adManagerInitialized)
				{
					DebugLog("Ad provider " + currentProviderType.ToString() + " asked for DisplayInterstitialAd at Time.realtimeSinceStartup : " + Time.realtimeSinceStartup.ToString(), null, DebugType.LOG);
					adIntersticielRequested = true;
					GetCurrentAdProvider().DisplayInterstitialAd();
				}
			}
			else
			{
				DebugLog("in DisplayInterstitialAd adSystemFailed : " + adSystemFailed.ToString(), null, DebugType.LOG);
				DebugLog("in DisplayInterstitialAd noMorePubs : " + noMorePubs.ToString(), null, DebugType.LOG);
				// The adSystemFailed getter can clear the flag when the retry period is over, so
				// this re-read may differ from the check above. Failure takes priority over the
				// no-ads case.
				if (adSystemFailed)
				{
					if (OnAdDisplayFail != null)
					{
						OnAdDisplayFail();
					}
				}
				else if (noMorePubs)
				{
					if (OnAdDisplayDone != null)
					{
						OnAdDisplayDone();
					}
				}
			}
		}
	}

	/// <summary>
	/// Same flow as DisplayInterstitialAd, but the banner of the provider current before any index
	/// reset is hidden first, so switching provider does not leave an old banner showing.
	/// </summary>
	public void DisplayBannerAd(Ad requestOrigin)
	{
		if (requestOrigin != null)
		{
			DebugLog("DisplayBannerAd from " + requestOrigin.name, null, DebugType.LOG);
			if (!noMorePubs && !adSystemFailed)
			{
				DebugLog("DisplayBannerAd from " + requestOrigin.name, null, DebugType.LOG);
				if (adManagerInitialized)
				{
					GetCurrentAdProvider().HideBannerAd();
				}
				if (lastAdRequestFrom != requestOrigin)
				{
					if (adProviderCascadeLoaded != null && adProviderCascadeLoaded.Any())
					{
						adProviderCascade = new List<AdProviderType>(adProviderCascadeLoaded);
						adProviderCascadeLoaded.Clear();
						SaveAdProviderCascadeToPlayerPrefs();
					}
					adProviderIndex = 0;
				}
				lastAdRequestFrom = requestOrigin;
				if (adManagerInitialized)
				{
					DebugLog("Ad provider " + currentProviderType.ToString() + " asked for DisplayBannerAd at Time.realtimeSinceStartup : " + Time.realtimeSinceStartup.ToString(), null, DebugType.LOG);
					adBannerRequested = true;
					GetCurrentAdProvider().DisplayBannerAd();
				}
			}
			else if (adSystemFailed)
			{
				if (OnAdDisplayFail != null)
				{
					OnAdDisplayFail();
				}
			}
			else if (noMorePubs)
			{
				if (OnAdDisplayDone != null)
				{
					OnAdDisplayDone();
				}
			}
		}
	}

	/// <summary>
	/// Only the Ad that made the last request can hide the banner. Clearing the origin makes a late
	/// AdDisplaySuccess hide that provider's banner again.
	/// </summary>
	public void HideBannerAd(Ad requestOrigin)
	{
		if (requestOrigin != null && lastAdRequestFrom == requestOrigin)
		{
			DebugLog("HideBannerAd from " + requestOrigin.name, null, DebugType.LOG);
			if (adManagerInitialized)
			{
				GetCurrentAdProvider().HideBannerAd();
			}
			lastAdRequestFrom = null;
		}
	}

	/// <summary>
	/// Reading this has a side effect: a failure clears itself once adSystemFailRetryPeriod has
	/// passed and the device is online. For example, a failure at 100 s with a 600 s period reads
	/// false after 700 s. The setter records the time only on a false-to-true change, so repeated
	/// failures do not push the retry back.
	/// </summary>
	protected bool adSystemFailed
	{
		get
		{
			if (_adSystemFailed)
			{
				if (Time.realtimeSinceStartup > lastTimeAdSystemFailed + adSystemFailRetryPeriod && Application.internetReachability != NetworkReachability.NotReachable)
				{
					_adSystemFailed = false;

					DebugLog("Ad providers system failed but restart at Time.realtimeSinceStartup : " + Time.realtimeSinceStartup.ToString() + " (period: " + adSystemFailRetryPeriod.ToString() + ")", null, DebugType.LOG);
				}
			}
			return _adSystemFailed;
		}
		set
		{
			if (!_adSystemFailed && value)
			{
				lastTimeAdSystemFailed = Time.realtimeSinceStartup;
				DebugLog("Ad providers system failed at Time.realtimeSinceStartup : " + Time.realtimeSinceStartup.ToString(), null, DebugType.LOG);
			}
			_adSystemFailed = value;
		}
	}

	/// <summary>
	/// A success that arrives after the banner was hidden, or from a provider that is no longer
	/// current, gets that provider's banner hidden. Only the current provider clears both pending
	/// timeouts and raises OnAdDisplaySuccess.
	/// </summary>
	public void AdDisplaySuccess(AdProviderType adProviderEventFrom)
	{
		if (lastAdRequestFrom == null)
		{
			IAdProvider adProviderEventFromInstance = GetAdProviderFromType(adProviderEventFrom);
			adProviderEventFromInstance.HideBannerAd();
		}

		if (adManagerInitialized && adProviderEventFrom == currentProviderType)
		{
			adIntersticielRequested = false;
			adBannerRequested = false;
			DebugLog("Ad provider " + currentProviderType.ToString() + " success at Time.realtimeSinceStartup : " + Time.realtimeSinceStartup.ToString(), null, DebugType.LOG);
			if (OnAdDisplaySuccess != null)
			{
				OnAdDisplaySuccess();
			}
		}
		else
		{
			IAdProvider adProviderEventFromInstance = GetAdProviderFromType(adProviderEventFrom);
			adProviderEventFromInstance.HideBannerAd();
		}
	}

	/// <summary>
	/// Ignored unless the reporting provider is current. With no internet, or when the default
	/// provider itself failed, the whole system is marked failed; otherwise the index moves on. For
	/// example, with [ADMOB, INMOBI]: ADMOB fails → INMOBI, INMOBI fails → index 2, which is the
	/// default TORSALIX, and TORSALIX fails → system failed. The fail event is raised in every
	/// case, and nothing is retried until the caller asks again.
	/// </summary>
	public void AdIntersticielDisplayFail(AdProviderType adProviderEventFrom)
	{
		if (adManagerInitialized && adProviderEventFrom == currentProviderType)
		{
			adIntersticielRequested = false;
			GetCurrentAdProvider().HideBannerAd();
			GetCurrentAdProvider().CancelInterstitialAd();
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				DebugLog("Ad provider " + currentProviderType.ToString() + " failed because no internet at Time.realtimeSinceStartup : " + Time.realtimeSinceStartup.ToString(), null, DebugType.LOG);
				adSystemFailed = true;
			}
			else if (isDefaultAdProvider)
			{
				DebugLog("Ad default provider " + currentProviderType.ToString() + " failed at Time.realtimeSinceStartup : " + Time.realtimeSinceStartup.ToString(), null, DebugType.LOG);
				adSystemFailed = true;
			}
			else
			{
				DebugLog("Ad provider " + currentProviderType.ToString() + " failed at Time.realtimeSinceStartup : " + Time.realtimeSinceStartup.ToString(), null, DebugType.LOG);
				adProviderIndex ++;
			}

			if (OnAdDisplayFail != null)
			{
				OnAdDisplayFail();
			}
		}
	}

	/// <summary>
	/// Unlike the interstitial case, moving to the next provider raises no event and instead asks
	/// the requesting Ad to resend, so the banner retries at once. OnAdDisplayFail fires only when
	/// the system gives up. A failure from a provider that is not current just hides that
	/// provider's banner.
	/// </summary>
	public void AdDisplayFail(AdProviderType adProviderEventFrom)
	{
		if (adManagerInitialized && adProviderEventFrom == currentProviderType)
		{
			adBannerRequested = false;
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				DebugLog("Ad provider " + currentProviderType.ToString() + " failed because no internet at Time.realtimeSinceStartup : " + Time.realtimeSinceStartup.ToString(), null, DebugType.LOG);
				GetCurrentAdProvider().HideBannerAd();
				adSystemFailed = true;

				if (OnAdDisplayFail != null)
				{
					OnAdDisplayFail();
				}
			}
			else if (isDefaultAdProvider)
			{
				DebugLog("Ad default provider " + currentProviderType.ToString() + " failed at Time.realtimeSinceStartup : " + Time.realtimeSinceStartup.ToString(), null, DebugType.LOG);
				GetCurrentAdProvider().HideBannerAd();
				adSystemFailed = true;
				if (OnAdDisplayFail != null)
				{
					OnAdDisplayFail();
				}
			}
			else
			{
				DebugLog("Ad provider " + currentProviderType.ToString() + " failed at Time.realtimeSinceStartup : " + Time.realtimeSinceStartup.ToString(), null, DebugType.LOG);
				GetCurrentAdProvider().HideBannerAd();
				adProviderIndex ++;
				if (lastAdRequestFrom != null)
				{
					lastAdRequestFrom.ForceResendAdRequest();
				}
			}
		}
		else
		{
			IAdProvider adProviderEventFromInstance = GetAdProviderFromType(adProviderEventFrom);
			adProviderEventFromInstance.HideBannerAd();
		}
	}

	/// <summary>
	/// Forwarded only when it comes from the current provider after initialization.
	/// </summary>
	public void AdDisplayDone(AdProviderType adProviderEventFrom)
	{
		if (adManagerInitialized && adProviderEventFrom == currentProviderType)
		{
			DebugLog("Ad provider " + currentProviderType.ToString() + " done at Time.realtimeSinceStartup : " + Time.realtimeSinceStartup.ToString(), null, DebugType.LOG);
			if (OnAdDisplayDone != null)
			{
				OnAdDisplayDone();
			}
		}
	}

	/// <summary>
	/// Forwarded for the current provider even before initialization.
	/// </summary>
	public void AdClicked(AdProviderType adProviderEventFrom)
	{
		if (adProviderEventFrom == currentProviderType)
		{
			DebugLog("Ad provider " + currentProviderType.ToString() + " clicked at Time.realtimeSinceStartup : " + Time.realtimeSinceStartup.ToString(), null, DebugType.LOG);
			if (OnAdClicked != null)
			{
				OnAdClicked();
			}
		}
	}

	/// <summary>
	/// True when there is no cascade, or the index is negative or at or past Count; an empty
	/// cascade therefore means the default provider from the start.
	/// </summary>
	public bool isDefaultAdProvider
	{
		get 
		{
			return adProviderCascade == null || adProviderIndex < 0 || ! (adProviderIndex < adProviderCascade.Count);
		}
	}

	[ContextMenu("Reset AdProviderCascade PlayerPrefs")]
	protected void ResetAdProviderCascadePlayerPrefs()
	{
		PlayerPrefs.DeleteKey(AD_PROVIDER_CASCADE_PLAYERPREFS);
	}

	/// <summary>
	/// Joins the enum names with commas, so [ADMOB, INMOBI] is stored as "ADMOB,INMOBI"; an empty
	/// list stores "" and a null cascade writes nothing.
	/// </summary>
	protected void SaveAdProviderCascadeToPlayerPrefs()
	{
		if (adProviderCascade != null)
		{
			string adProviderCascadeString = string.Empty;
			for (int adProviderCascadeCounter = 0; adProviderCascadeCounter < adProviderCascade.Count; adProviderCascadeCounter ++)
			{
				if (adProviderCascadeCounter > 0)
				{
					adProviderCascadeString += ",";
				}
				adProviderCascadeString += adProviderCascade [adProviderCascadeCounter].ToString ();
			}
			PlayerPrefs.SetString(AD_PROVIDER_CASCADE_PLAYERPREFS, adProviderCascadeString);
		}
	}

	/// <summary>
	/// Without the key, the list set on the component is kept as it is. Tokens that fail to parse
	/// are dropped, so an empty stored string loads as an empty cascade.
	/// </summary>
	protected void LoadAdProviderCascadeFromPlayerPrefs()
	{
		if (adProviderCascade == null)
		{
			adProviderCascade = new List<AdProviderType>();
		}
		if (PlayerPrefs.HasKey(AD_PROVIDER_CASCADE_PLAYERPREFS))
		{
			string AdProviderCascadeString = PlayerPrefs.GetString(AD_PROVIDER_CASCADE_PLAYERPREFS, string.Empty);
			if (adProviderCascade != null)
			{
				adProviderCascade.Clear();
			}
			string[] splittedAdProviderCascade = AdProviderCascadeString.Split(new char[]{','});
			for (int splitCounter = 0; splitCounter < splittedAdProviderCascade.Length; splitCounter ++)
			{
				AdProviderType parsedType = AdProviderType.TORSALIX;
				if (TryParseAdProviderType(splittedAdProviderCascade[splitCounter], out parsedType))
				{
					adProviderCascade.Add(parsedType);
				}
			}
		}
	}

	public IAdProvider GetCurrentAdProvider()
	{
		return GetAdProviderFromType(currentProviderType);
	}

	/// <summary>
	/// With neverNull, an unassigned provider falls back to adProvider_TorsaLix. Passing false
	/// returns the field even when it is null.
	/// </summary>
	public IAdProvider GetAdProviderFromType(AdProviderType adProviderType, bool neverNull = true)
	{
		IAdProvider adProviderOut = adProvider_TorsaLix;
		switch(adProviderType)
		{
			case AdProviderType.ADMOB:
				if (adProvider_AdMob != null || !neverNull)
				{
					adProviderOut = adProvider_AdMob;
				}
				break;
			case AdProviderType.MILLENNIAL:
				if (adProvider_Millenial != null || !neverNull)
				{
					adProviderOut = adProvider_Millenial;
				}
				break;
			case AdProviderType.INMOBI:
				if (adProvider_InMobi != null || !neverNull)
				{
					adProviderOut = adProvider_InMobi;
				}
				break;
			case AdProviderType.SAMSUNGADHUB:
				if (adProvider_SamsungAdHub != null || !neverNull)
				{
					adProviderOut = adProvider_SamsungAdHub;
				}
				break;
			case AdProviderType.TORSALIX:
				adProviderOut = adProvider_TorsaLix;
				break;
			default:
				adProviderOut = adProvider_TorsaLix;
				break;
		}
		return adProviderOut;
	}

	/// <summary>
	/// Compares the input with each enum name in upper case. With ignoreCase false, only input that
	/// is already upper case matches. Nothing is trimmed, so " ADMOB" fails; on failure the out
	/// value is TORSALIX and the result is false.
	/// </summary>
	public bool TryParseAdProviderType(string stringRepresentationOfEnumValue, out AdProviderType parsedAdProviderType, bool ignoreCase = true)
	{
		if(ignoreCase)
		{
			stringRepresentationOfEnumValue = stringRepresentationOfEnumValue.ToUpperInvariant();
		}
		
		if (stringRepresentationOfEnumValue == AdProviderType.ADMOB.ToString().ToUpperInvariant())
		{
			parsedAdProviderType = AdProviderType.ADMOB;
			
			return true;
		}
		if (stringRepresentationOfEnumValue == AdProviderType.MILLENNIAL.ToString().ToUpperInvariant())
		{
			parsedAdProviderType = AdProviderType.MILLENNIAL;
			return true;
		}
		if (stringRepresentationOfEnumValue == AdProviderType.INMOBI.ToString().ToUpperInvariant())
		{
			parsedAdProviderType = AdProviderType.INMOBI;
			return true;
		}
		if (stringRepresentationOfEnumValue == AdProviderType.SAMSUNGADHUB.ToString().ToUpperInvariant())
		{
			parsedAdProviderType = AdProviderType.SAMSUNGADHUB;
			return true;
		}
		if (stringRepresentationOfEnumValue == AdProviderType.TORSALIX.ToString().ToUpperInvariant())
		{
			parsedAdProviderType = AdProviderType.TORSALIX;
			return true;
		}
		
		parsedAdProviderType = AdProviderType.TORSALIX;
		return false;
	}

	/// <summary>
	/// Resolves to the default provider whenever isDefaultAdProvider holds; otherwise it is the
	/// cascade entry at the current index.
	/// </summary>
	public AdProviderType currentProviderType
	{
		get
		{
			return isDefaultAdProvider ? defaultAdProviderType : adProviderCascade[adProviderIndex >= 0 ? adProviderIndex : 0];
		}
	}

	public const string NO_MORE_PUBS = "NO_MORE_PUBS";
	[ContextMenu("Reset NoMorePub")]
	protected void ResetNoMorePub()
	{
		PlayerPrefs.DeleteKey(NO_MORE_PUBS);
	}

	/// <summary>
	/// Kept in PlayerPrefs as 1 or 0 and read on every access, so the setting lasts across sessions
	/// and is readable without an instance.
	/// </summary>
	public static bool noMorePubs
	{
		get
		{
			return PlayerPrefs.GetInt(NO_MORE_PUBS, 0) == 1;
		}
		protected set
		{
			PlayerPrefs.SetInt(NO_MORE_PUBS, value ? 1 : 0);
		}
	}

	/// <summary>
	/// Start checks the flag only at startup, while the Display methods check it on every call.
	/// Later requests therefore raise OnAdDisplayDone, but a banner already on screen is not hidden
	/// here.
	/// </summary>
	public void NoMorePubs()
	{
		noMorePubs = true;
	}
}
