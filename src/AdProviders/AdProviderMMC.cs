/*
 * Runs an ad provider built from three AdProviderMMC_Ad objects: one interstitial and two banners
 * that alternate between the current and next roles. Init wires each ad's load, fail, done and
 * click events to handlers that switch display flags and report to AdManager through IAdProvider's
 * callbacks. The display_* properties register DisplayAds with OnGuiTrigger when the first flag
 * turns on and remove it when the last turns off, so drawing runs only while some ad is visible.
 * When a banner finishes and the other is READY, their roles swap and both are drawn with
 * complementary weights for transitionTime, after which the outgoing one reloads. Static helpers
 * map image paths to PNG files in Unity's temporary cache and use dates stored in PlayerPrefs to
 * delete old ones.
 */
using UnityEngine;
using System.IO;

public class AdProviderMMC : IAdProvider
{
    /// <summary>
    /// OnBannerAd_Fail_MMC retries while the counter is at most 3 and then increments it. So counts
    /// 0, 1, 2 and 3 each retry, and the fifth consecutive failure (counter 4) is reported; any
    /// banner success resets the counter to 0.
    /// </summary>
    protected const int maxNumberOfBannerFailInARowAllowed = 3;

    //----
    private static AdProviderMMC _manager;
    
    /// <summary>
    /// Init subscribes to events on all three ads, so each must be assigned before Init runs.
    /// </summary>
    public AdProviderMMC_Ad intersticialAd;
    /// <summary>
    /// The two banner references are swapped at runtime, so either banner object can hold either
    /// role.
    /// </summary>
    public AdProviderMMC_Ad bannerAd_Current;
    public AdProviderMMC_Ad bannerAd_Next;

	public bool debug = false;
    /// <summary>
    /// The inspector slider is limited to 1–10. DisplayAds divides a banner's lifeTime by this
    /// value to get the transition weight.
    /// </summary>
    [Range(1, 10)]
    public float transitionTime = 1.0f;

	public int nDaysPixFileIsObsolete = 5;

	/// <summary>
	/// Passed to the interstitial's SetTimeOut in Init.
	/// </summary>
	public float limitTimeForIntersticielXMLRetrieval = 5.0f;

    private bool _display_intersticialAd   = false;
    private bool _display_bannerAd_Current = false;
    private bool _display_bannerAd_Next = false;
	/// <summary>
	/// -1 means no size has been recorded yet. Init stores the real screen size, and DisplayAds
	/// updates it after each change it detects.
	/// </summary>
	protected int lastFrameScreenWidth = -1;
	protected int lastFrameScreenHeight = -1;

    /// <summary>
    /// The setter compares the OR of all three display flags before and after the write. It adds
    /// DisplayAds to OnGuiTrigger only when that OR goes from false to true and removes it only
    /// when it returns to false. The other two flag properties follow the same rule; writing the
    /// backing fields directly would bypass registration.
    /// </summary>
    protected bool display_intersticialAd
    {
        get { return _display_intersticialAd; }
        set
        {
            bool oldValue = _display_intersticialAd || _display_bannerAd_Current || _display_bannerAd_Next;
            
            _display_intersticialAd = value;
            
            bool newValue = _display_intersticialAd || _display_bannerAd_Current || _display_bannerAd_Next;
            
            if ( newValue != oldValue )
            {
                if ( newValue == true )
                {
                    OnGuiTrigger.AddDelegate( DisplayAds );
                }
                else
                {
                    OnGuiTrigger.RemoveDelegate( DisplayAds );
                }
            }
        }
    }
    
    protected bool display_bannerAd_Current
    {
        get { return _display_bannerAd_Current; }
        set
        {
            bool oldValue = _display_intersticialAd || _display_bannerAd_Current || _display_bannerAd_Next;
            
            _display_bannerAd_Current = value;
            
            bool newValue = _display_intersticialAd || _display_bannerAd_Current || _display_bannerAd_Next;
            
            if ( newValue != oldValue )
            {
                if ( newValue == true )
                {
                    OnGuiTrigger.AddDelegate( DisplayAds );
                }
                else
                {
                    OnGuiTrigger.RemoveDelegate( DisplayAds );
                }
            }
        }
    }
    
    protected bool display_bannerAd_Next
    {
        get { return _display_bannerAd_Next; }
        set 
        {
            bool oldValue = _display_intersticialAd || _display_bannerAd_Current || _display_bannerAd_Next;
            
            _display_bannerAd_Next = value;
            
            bool newValue = _display_intersticialAd || _display_bannerAd_Current || _display_bannerAd_Next;
            
            if ( newValue != oldValue )
            {
                if ( newValue == true )
                {
                    OnGuiTrigger.AddDelegate( DisplayAds );
                }
                else
                {
                    OnGuiTrigger.RemoveDelegate( DisplayAds );
                }
            }
        }
    }

    protected int numberOfBannerFailInARow = 0;
    /// <summary>
    /// True from StartBannerAdTransition until bannerAd_Current's lifeTime exceeds transitionTime.
    /// While it is true, DisplayAds draws both banners with complementary weights.
    /// </summary>
    protected bool transitionActive = false;
    
    /// <summary>
    /// Runs through OnGuiTrigger while any display flag is on. Outside a banner transition, a
    /// change in screen width or height since the last recorded size makes each visible ad call
    /// ForceAdRectUpdate before drawing.
    /// </summary>
    protected void DisplayAds()
    {
        bool screenSizeChanged = lastFrameScreenWidth != Screen.width || lastFrameScreenHeight != Screen.height;
        
        if ( display_intersticialAd == true )
        {
			if ( screenSizeChanged == true )
			{
	            intersticialAd.ForceAdRectUpdate();
			}
            
            intersticialAd.DisplayAd();
        }
        
        if ( transitionActive == true )
        {
            // With transitionTime 1.0 and lifeTime 0.25, alpha is 0.25, so bannerAd_Current is
            // drawn with 0.75 and bannerAd_Next with 0.25. Past 1.0, the clamp holds alpha at 1.
            float alpha = Mathf.Clamp01(bannerAd_Current.lifeTime / transitionTime);
            
            if ( display_bannerAd_Current == true )
            {
                 bannerAd_Current.DisplayAd( 1.0f - alpha );
            }
            
            if ( display_bannerAd_Next == true )
            {
                bannerAd_Next.DisplayAd( alpha );
            }
            
            if ( bannerAd_Current.lifeTime > transitionTime )
            {
                // Ending the transition hides the outgoing banner and reloads it immediately. This
                // lets it be READY by the time OnBannerAd_Done_MMC checks bannerAd_Next.adState.
                transitionActive = false;
                display_bannerAd_Next = false;
                
                bannerAd_Next.LoadAd( AdManager.manager.GetBannerAdSpecificServerRequest() );
            }
        }
        else
        {
             if ( display_bannerAd_Current == true )
             {
				if ( screenSizeChanged == true )
				{
					bannerAd_Current.ForceAdRectUpdate();
				}
                
                 bannerAd_Current.DisplayAd();
             }
            
             if ( display_bannerAd_Next == true )
             {
				if ( screenSizeChanged == true )
				{
					bannerAd_Next.ForceAdRectUpdate();
				}
                bannerAd_Next.DisplayAd();
             }
        }

		// The size is recorded only after all ads are handled, so every ad drawn in this call sees
		// the same change.
		if ( screenSizeChanged == true )
		{
			lastFrameScreenWidth = Screen.width;
			lastFrameScreenHeight = Screen.height;
		}
    }
    
    //---
    public override void DisplayInterstitialAd()
    {
		// Only starts a load; display_intersticialAd turns on later, in
		// OnIntersticialAd_Success_MMC.
		intersticialAd.LoadAd( AdManager.manager.GetIntersticialAdSpecificServerRequest() );
    }

	public override void CancelInterstitialAd()
	{
		display_intersticialAd = false;
		intersticialAd.StopLoading();
		// base.CancelInterstitialAd has an empty body in IAdProvider.
		base.CancelInterstitialAd();
	}

    public override void DisplayBannerAd()
    {
        // With no banner displayed, both banners start loading and whichever succeeds first is
        // shown. Once a banner is up, repeated calls only make both recompute their rects.
        if ( display_bannerAd_Current == false )
        {
			bannerAd_Current.LoadAd( AdManager.manager.GetBannerAdSpecificServerRequest() );
            bannerAd_Next.LoadAd( AdManager.manager.GetBannerAdSpecificServerRequest() );
        }
        else
        {
			bannerAd_Current.ForceAdRectUpdate();
			bannerAd_Next.ForceAdRectUpdate();
        }
    }
    
    public override void HideBannerAd()
    {
        transitionActive = false;
        // Turning off both banner flags removes DisplayAds from OnGuiTrigger unless the
        // interstitial flag is still on.
        display_bannerAd_Current = false;
        display_bannerAd_Next = false;
		
		bannerAd_Current.StopLoading();
		bannerAd_Next.StopLoading();
    }
    
    //---
    protected override void Awake()
    {  
        // Singleton: the first instance becomes manager and runs base.Awake, which calls
        // DontDestroyOnLoad. Any later instance logs an error and destroys only this component,
        // leaving its GameObject in place.
        if ( manager == null ) 
        {
            manager = this;
            
            base.Awake();
            
        }
        else 
        {
            Debug.LogError("More than one AdProviderMMC, destroying this one.");
            Destroy( this );
            return;
        }   
    }
    
    //---
    public static AdProviderMMC manager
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
    
    //---
    public override void Init ()
    {
        base.Init ();
        
		// Recording the size here keeps the first DisplayAds call from treating the startup size
		// as a change.
		lastFrameScreenWidth = Screen.width;
		lastFrameScreenHeight = Screen.height;
        
		intersticialAd.OnLoadSuccess += OnIntersticialAd_Success_MMC;
        intersticialAd.OnLoadFail += OnIntersticialAd_Fail_MMC;
        intersticialAd.OnDisplayDone += OnIntersticialAd_Done_MMC;
        intersticialAd.OnClicked += OnAd_Clicked_MMC;

		// Only a negative limit is replaced, so -2 becomes 1.0; zero passes through unchanged.
		intersticialAd.SetTimeOut( limitTimeForIntersticielXMLRetrieval >= 0 ? limitTimeForIntersticielXMLRetrieval : 1.0f );
        
        // Both banners share the same handlers, which tell them apart by the eventTrigger
        // argument.
        bannerAd_Current.OnLoadSuccess += OnBannerAd_Success_MMC;
        bannerAd_Current.OnLoadFail += OnBannerAd_Fail_MMC;
        bannerAd_Current.OnDisplayDone += OnBannerAd_Done_MMC;
        bannerAd_Current.OnClicked += OnAd_Clicked_MMC;
        
        bannerAd_Next.OnLoadSuccess += OnBannerAd_Success_MMC;
        bannerAd_Next.OnLoadFail += OnBannerAd_Fail_MMC;
        bannerAd_Next.OnDisplayDone += OnBannerAd_Done_MMC;
        bannerAd_Next.OnClicked += OnAd_Clicked_MMC;
    }
    
    //----
    #region AdMMCEvents handler
    
    // in case of fail, we should inform the AdManager

    protected override AdManager.AdProviderType GetAdProviderType()
    {
		return AdManager.AdProviderType.TORSALIX;
    }
    
    protected void OnIntersticialAd_Success_MMC(AdProviderMMC_Ad eventTrigger)
    {
        display_intersticialAd = true;
        
        OnIntersticialAd_Success();
    }
    
    protected void OnIntersticialAd_Fail_MMC(AdProviderMMC_Ad eventTrigger)
    {
        display_intersticialAd = false;
        
        OnIntersticialAd_Fail();
    }
    
    protected void OnIntersticialAd_Done_MMC(AdProviderMMC_Ad eventTrigger)
    {
        display_intersticialAd = false;
        
        OnIntersticialAd_Done();
    }

    protected void OnBannerAd_Success_MMC(AdProviderMMC_Ad eventTrigger)
    {
        // Both banners load at once when none is displayed. If bannerAd_Next succeeds first, the
        // references swap so the loaded ad becomes current. When the other finishes later,
        // display_bannerAd_Current is already true and no swap happens.
        if (eventTrigger == bannerAd_Next && display_bannerAd_Current == false)
        {
            AdProviderMMC_Ad tmpAd = bannerAd_Next;
            bannerAd_Next = bannerAd_Current;
            bannerAd_Current = tmpAd;
        }
        
        display_bannerAd_Current = true;
        
        OnBannerAd_Success();
        
        numberOfBannerFailInARow = 0;
    }
    
    protected void OnBannerAd_Fail_MMC(AdProviderMMC_Ad eventTrigger)
    {
        // Without network reachability, the failure is reported at once. With a network, the same
        // ad reloads only while a banner is already displayed and the retry limit allows it.
        if ( Application.internetReachability != NetworkReachability.NotReachable )
        {
            if (display_bannerAd_Current == true && numberOfBannerFailInARow <= maxNumberOfBannerFailInARowAllowed)
            {
				AdManager.DebugLog("OnBannerAd_Fail_MMC : ad load failed, trying again (numberOfBannerFailInARow = " + numberOfBannerFailInARow + ")", this, AdManager.DebugType.WARNING);
                numberOfBannerFailInARow++;
                
                eventTrigger.LoadAd( AdManager.manager.GetBannerAdSpecificServerRequest() );
            }
            else
            {
				AdManager.DebugLog("OnBannerAd_Fail_MMC : too many ad load fail => " + numberOfBannerFailInARow, this, AdManager.DebugType.WARNING);
                OnBannerAd_Fail();
            }
        }
        else
        {
			AdManager.DebugLog("OnBannerAd_Fail_MMC : no internet ", this, AdManager.DebugType.WARNING);
            OnBannerAd_Fail();
        }
    }
    
    protected void OnBannerAd_Done_MMC(AdProviderMMC_Ad eventTrigger)
    {
        // Rotation needs a ready replacement. If bannerAd_Next is not READY, the finished banner
        // is reported as a failure instead of done, and no transition starts.
        if (bannerAd_Next.adState == AdProviderMMC_Ad.AdState.READY)
        {
            OnBannerAd_Done();
            StartBannerAdTransition();
        }
        else
        {
            OnBannerAd_Fail();
        }
    }
    
    protected void OnAd_Clicked_MMC( AdProviderMMC_Ad eventTrigger )
    {
        OnAd_Clicked();
    }
    
    #endregion
    
    //----
    // transition (visual) in-between current ad and newly received ad

    public void StartBannerAdTransition()
    {
        // Swaps roles so the ready ad becomes bannerAd_Current and the finished one becomes
        // bannerAd_Next. Setting display_bannerAd_Next keeps the outgoing banner drawn while
        // DisplayAds blends the two.
        AdProviderMMC_Ad tmpAd = bannerAd_Next;

        bannerAd_Next = bannerAd_Current;
        bannerAd_Current = tmpAd;
        
        display_bannerAd_Next = true;
        transitionActive = true;
    }
	
	//========************* PIX 
	// FUNCTIONS FOR CACHE ERASE MANAGEMENT
	// Cache file name : origFileName minus directory name and extension + .png
	//   
	public static string fileNameWithoutExtensionFromOriginalFullPath( string origFullPath)
	{
		// Splits on '/' and scans segments from the last one backward. It returns the text before
		// the first dot of the first segment that contains one: 'a/b/pic.v2.jpg' gives 'pic', and
		// 'a/b.c/d' gives 'b' because 'd' has no dot. A path with no dot anywhere gives an empty
		// string.
		string[] origPathElements = origFullPath.Split( new char[] { '/' } );
		
		for ( int i = origPathElements.Length - 1; i >= 0; --i)
		{
			if ( origPathElements[i].IndexOf('.') >= 0 )
			{
				return origPathElements[i].Substring(0, origPathElements[i].IndexOf('.') );
			}
		}
		
		return string.Empty;
	}
	
	public static string cacheFileNameFromOriginalFullPath( string origFullPath )
	{
		string as_cacheFileName = fileNameWithoutExtensionFromOriginalFullPath( origFullPath );
		
		// An empty base name yields an empty result rather than just '.png'.
		if ( string.IsNullOrEmpty (as_cacheFileName) == true )
		{
			return string.Empty;
		}
		
		return as_cacheFileName + ".png";
	}

    
    public static string cachedFileFullPath( string origFilename )
	{
		string cacheFileName = cacheFileNameFromOriginalFullPath( origFilename );
		
		if ( string.IsNullOrEmpty(cacheFileName) == true )
		{
			return string.Empty;
		}
		
		// Different source paths with the same base name, such as 'x/pic.jpg' and 'y/pic.gif', map
		// to the same cache file.
		return Application.temporaryCachePath + "/" + cacheFileName;
	}
	
	public static bool fileExistsInCache( string origFilename )
	{
		string fullPath = cachedFileFullPath( origFilename );
		
		// A path that maps to no cache name counts as already cached, so SavePictureInCache skips
		// the write instead of creating a nameless file.
		if (string.IsNullOrEmpty( fullPath ) == true )
		{
			return true;
		}
		
		return System.IO.File.Exists( fullPath );
	}
	
	public static void SavePictureInCache( string origFilename, Texture2D texture )
	{		
		// The texture is written only if no cache file exists yet, so an existing file is kept. It
		// is always encoded as PNG, matching the cache name's extension, and the using block
		// closes the stream.
		if ( fileExistsInCache( origFilename ) == false )
		{
			byte[] pngBytes = texture.EncodeToPNG();
			
			using ( FileStream file = new FileStream( cachedFileFullPath( origFilename ), FileMode.Create ) )
			{
				file.Write( pngBytes, 0, pngBytes.Length );
			}
		}
	}
	
	public static void StorePixSavingDate( string origFilename )
	{
		System.DateTime today = System.DateTime.Now.ToUniversalTime();
		// Stored as eight digits in UTC (four for the year, then two each for month and day),
		// under the same base name that names the cache file.
		string date = string.Format( "{0:D04}{1:D02}{2:D02}", today.Year, today.Month, today.Day );

		PlayerPrefs.SetString( fileNameWithoutExtensionFromOriginalFullPath( origFilename ), date );
	}

	/// <summary>
	/// Walks every file in the temporary cache directory. It deletes each file whose base name has
	/// a stored date older than the limit and removes that PlayerPrefs key too; files with no
	/// stored date are left alone.
	/// </summary>
	protected static void ErasePictureFileIfOldEnough( int nDays )
	{
		System.DateTime today = System.DateTime.Now.ToUniversalTime();

		DirectoryInfo dir = new DirectoryInfo( Application.temporaryCachePath );
		FileInfo[] fileInfoArray = dir.GetFiles();

		foreach ( FileInfo fileInfo in fileInfoArray )
		{
			string key = fileNameWithoutExtensionFromOriginalFullPath( fileInfo.FullName );
			
			if (PlayerPrefs.HasKey( key ) == true)
			{
				string date = PlayerPrefs.GetString( key );
				
				System.DateTime then = new System.DateTime(int.Parse(date.Substring(0, 4)), 
				                                           int.Parse(date.Substring(4, 2)),
				                                           int.Parse(date.Substring(6, 2)));
				
				// The test is strict and counts whole days from midnight of the saved date. With
				// nDays 5, a file saved 6 days ago is deleted and one saved 5 days ago is kept.
				if (  ( today - then ).Days > nDays )
				{
					System.IO.File.Delete( fileInfo.FullName );
					PlayerPrefs.DeleteKey( key );
				}
			}
		}
	}
	
	//========************* PIX
}
