/*
 * Base MonoBehaviour for ad providers, kept alive across scene loads. It declares the init,
 * display, hide and cancel operations each provider supplies. It also gives subclasses protected
 * callbacks that report success, failure, completion and clicks to AdManager.manager, tagged with
 * GetAdProviderType.
 */
using UnityEngine;

public abstract class IAdProvider : MonoBehaviour_CustomBase
{
    // Use this for initialization
    protected virtual void Awake ()
    {
        // Subclasses that override Awake must call base.Awake for their GameObject to persist
        // across scenes.
        DontDestroyOnLoad(gameObject);
    }

    //----
    #region AdProviderSpecific methods

    public virtual void Init()
    {
	
	}

	public abstract void DisplayInterstitialAd ();
	public virtual void CancelInterstitialAd()
	{
		
	}

	public abstract void DisplayBannerAd ();
	public abstract void HideBannerAd();
	
	protected abstract AdManager.AdProviderType GetAdProviderType();

	#endregion

    //----
    #region Common events handler

    // methods for communication with AdManager
    protected void OnIntersticialAd_Success ()
    {
        AdManager.manager.AdDisplaySuccess( GetAdProviderType() );
    }
    
    protected void OnIntersticialAd_Fail ()
    {
        // Interstitial failures go to a dedicated AdIntersticielDisplayFail, while interstitial
        // success and done share AdDisplaySuccess and AdDisplayDone with banners.
        AdManager.manager.AdIntersticielDisplayFail( GetAdProviderType() );
    }
    
    protected void OnIntersticialAd_Done ()
    {
        AdManager.manager.AdDisplayDone( GetAdProviderType() );
    }

    protected void OnBannerAd_Success ()
    {
        AdManager.manager.AdDisplaySuccess( GetAdProviderType() );
    }
    
    protected void OnBannerAd_Fail ()
    {
        AdManager.manager.AdDisplayFail( GetAdProviderType() );
    }
    
    protected void OnBannerAd_Done ()
    {
        AdManager.manager.AdDisplayDone( GetAdProviderType() );
    }

    protected void OnAd_Clicked()
    {
        AdManager.manager.AdClicked(GetAdProviderType());
    }
	#endregion
}
