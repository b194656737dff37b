/*
 * Fetches an XML ad description over the web, downloads the picture it names, and draws that
 * picture as a clickable banner with Unity's immediate-mode GUI. LoadAd takes the layout from
 * AdManager's last requester and starts the XML request. Update then polls it, moving to
 * ParseXmlResponse and then LoadTextureFromResponse, while load failures and the shared timeout go
 * through LoadFailed. Once the ad is READY, the caller draws it each GUI pass with DisplayAd, and
 * either the close button or the display timer moves it to DONE. The four events report each
 * outcome.
 */
using UnityEngine;
using System.Xml;

public class AdProviderMMC_Ad : MonoBehaviour_CustomBase {

	/// <summary>
	/// When true and closeButtonTexture is set, the close button ends the display and Update skips
	/// the DispTime timer.
	/// </summary>
	public bool useCloseButtonInsteadOfTimer = false;
	public Texture2D closeButtonTexture = null;
	
	/// <summary>
	/// A non-null request means a download is in flight; Update_CheckRequests polls only while one
	/// of these two is referenced.
	/// </summary>
	protected WWW xmlRequest;
	protected WWW pictureRequest;

	/// <summary>
	/// ResetData replaces this with a 2x2 placeholder, which LoadImageIntoTexture later resizes to
	/// the downloaded picture.
	/// </summary>
	protected Texture2D adTexture;
	/// <summary>
	/// Copied from the requester: the size caps the scale in ComputeRect, and the offset pushes the
	/// rect away from its anchored edge.
	/// </summary>
	protected Vector2 pixelSizeBounds;
	protected Vector2 pixelOffset;
	protected Rect rectDisplay;
	protected AdManager.BannerAdPositionLayout positionLayout;

	public enum AdState
	{
		INACTIVE = 0, LOADING_XML, LOADING_PICTURE, READY, DISPLAY, DONE
	}
	
	protected AdState _adState = AdState.INACTIVE;
	
	protected float requestCheckPeriod = 0.1f;
	/// <summary>
	/// Starts in the past so the first poll runs at once.
	/// </summary>
	protected float nextTimeRequestCheck = -100f;
	
	/// <summary>
	/// An absolute Time.time deadline set only in LoadAd, so the XML and picture downloads share
	/// it; with loadingTimeOut 5 at time 10, both must finish before 15.
	/// </summary>
	protected float loadingTimeForTimeOut = -100f;
	protected float loadingTimeOut = 5f;
	
	protected string  pictureUrl = string.Empty;
	protected string  clickUrl = string.Empty;
	
	protected GUIContent adGuiContent = GUIContent.none;
	protected string adText = string.Empty;
	protected string adTarget = string.Empty;
	protected string adError = string.Empty;
	/// <summary>
	/// ResetData restores this to 2 on each load; an XML MaxScale below 1 is raised to 1.
	/// </summary>
	protected float   maxScale = 2f;
	protected float   displayStartTime = -100f;
	/// <summary>
	/// ResetData does not reset this, so a DispTime from an earlier ad stays in effect when the
	/// next XML has none.
	/// </summary>
	protected float   _displayDuration = 5f;

	
	public event System.Action<AdProviderMMC_Ad> OnLoadSuccess;
	public event System.Action<AdProviderMMC_Ad> OnLoadFail;
	public event System.Action<AdProviderMMC_Ad> OnDisplayDone;
	public event System.Action<AdProviderMMC_Ad> OnClicked;

	/// <summary>
	/// Uses GUI calls, so it must run during OnGUI; the first call records the start time, moves to
	/// DISPLAY and uploads the texture with Apply.
	/// </summary>
	public void DisplayAd(float transitionScale = 1.0f)
	{
		if ( adState != AdState.DISPLAY && adState != AdState.DONE )
		{
			displayStartTime = Time.time;
			adState = AdState.DISPLAY;

			adTexture.Apply();
		}

		// The rect shrinks around its centre: transitionScale 0.75 removes 0.25, so a 200x100 rect
		// becomes 150x75, shifted by 25 and 12.5.
		transitionScale = Mathf.Clamp01(transitionScale);
		Rect partialDisplayRect = rectDisplay;
		if ( transitionScale != 1f )
		{
			partialDisplayRect = GetPartialRect( partialDisplayRect, 1f - transitionScale );
		}
			
		GUI.DrawTexture(partialDisplayRect, adTexture, ScaleMode.ScaleToFit );

		// The close button is checked first, and the ad's own click button is not evaluated on the
		// frame the close button reports a click.
		if (DrawCloseButton(partialDisplayRect))
		{
		}
		else if ( GUI.Button( partialDisplayRect, GUIContent.none, GUIStyle.none ) && !string.IsNullOrEmpty( clickUrl ) )
		{
			// OnClicked is raised before the URL opens; clicks do nothing when no ClickURL was
			// read.
			if ( OnClicked != null )
			{
				OnClicked( this );
			}
			Application.OpenURL( clickUrl );
		}
	}

	/// <summary>
	/// Returns true only on the frame the close button is clicked, after setting DONE and raising
	/// OnDisplayDone.
	/// </summary>
	protected bool DrawCloseButton( Rect adDrawningRect )
	{
		if ( useCloseButtonInsteadOfTimer && closeButtonTexture != null )
		{
			Rect closeButtonRect = adDrawningRect;
			
			// Side = max(5% of the smaller screen side, min(texture width, 10% of the smaller ad
			// side)); on a 1920x1080 screen with a 600x100 ad, that is max(54, min(64, 10)) = 54.
			float closeButtonSide = Mathf.Max(0.05f * Mathf.Min (Screen.width, Screen.height), Mathf.Min(closeButtonTexture.width, 0.1f*Mathf.Min(adDrawningRect.width, adDrawningRect.height)) );
			closeButtonRect.width = closeButtonSide;
			closeButtonRect.height = closeButtonSide;
			
			// The icon is drawn at 60% of the hit area with a 20% margin, so a 54-pixel button
			// shows a 32.4-pixel icon offset by 10.8.
			Rect closeButtonSmallRect = closeButtonRect;
			closeButtonSmallRect.x += closeButtonSmallRect.width * 0.2f;
			closeButtonSmallRect.y += closeButtonSmallRect.height * 0.2f;
			closeButtonSmallRect.width = closeButtonSmallRect.width * 0.6f;
			closeButtonSmallRect.height = closeButtonSmallRect.height * 0.6f;
			
			GUI.DrawTexture( closeButtonSmallRect, closeButtonTexture );
			if ( GUI.Button( closeButtonRect, GUIContent.none, GUIStyle.none ) )
			{
				adState = AdState.DONE;
				if ( OnDisplayDone != null )
					OnDisplayDone( this );
				
				return true;
			}
			return false;
		}
		return false;
	}
	
	/// <summary>
	/// Removes the fraction part of the width and height while keeping the centre; part 1 gives a
	/// zero-size rect.
	/// </summary>
	public Rect GetPartialRect(Rect originalRect, float part)
	{
		float partClampled = Mathf.Clamp01( part );
		Rect rectPart = originalRect;

		float xDepl = partClampled*originalRect.width;
		float yDepl = partClampled*originalRect.height;

		rectPart.x = originalRect.x + xDepl*0.5f;
		rectPart.width = originalRect.width - xDepl;
		rectPart.y = originalRect.y + yDepl*0.5f;
		rectPart.height = originalRect.height - yDepl;

		return rectPart;
	}

	/// <summary>
	/// Sets the deadline first, then drops any requests in flight, so an earlier load is abandoned
	/// without raising its events.
	/// </summary>
	public void LoadAd( string url )
	{
		loadingTimeForTimeOut = Time.time + loadingTimeOut;
		xmlRequest = null;
		pictureRequest = null;
		ResetData();

		if ( AdManager.manager != null  && AdManager.manager.lastAdRequestFrom != null )
		{
			positionLayout = AdManager.manager.lastAdRequestFrom.bannerAdPositionLayout;
			pixelSizeBounds = AdManager.manager.lastAdRequestFrom.GetPixelSize();
			pixelOffset = AdManager.manager.lastAdRequestFrom.GetPixelOffset();
		}
		else
		{
			AdManager.DebugLog( "AdManager.manager or AdManager.manager.lastAdRequestFrom null", this, AdManager.DebugType.LOG );
			this.LoadFailed();
			return;
		}		
		AdManager.DebugLog( "Ad request url ("+url.Length+") : "+url, this, AdManager.DebugType.LOG );
		xmlRequest = new WWW(url);
		if ( xmlRequest == null )
		{
			AdManager.DebugLog( "... xmlRequest WWW NULL ...", this, AdManager.DebugType.LOG );
			LoadFailed();
		}
		else
		{
			AdManager.DebugLog( "... xmlRequest WWW NOT NULL ...", this, AdManager.DebugType.LOG );
			adState = AdState.LOADING_XML;
		}
	}
	/// <summary>
	/// StopLoading resets the state to INACTIVE before OnLoadFail is raised, so handlers see the
	/// cleared data.
	/// </summary>
	protected void LoadFailed()
	{
		StopLoading();
		if ( OnLoadFail != null )
		{
			OnLoadFail( this );
		}
	}

	/// <summary>
	/// Dropping both references stops polling, because Update_CheckRequests ignores null requests.
	/// </summary>
	public void StopLoading()
	{
		xmlRequest = null;
		pictureRequest = null;
		ResetData();
	}

	public void SetTimeOut( float newTimeOut )
	{
		loadingTimeOut = newTimeOut;
	}

	protected void Update_CheckRequests()
	{
		// The timeout is checked on every frame, before the throttled poll, and it applies to
		// whichever phase is in flight.
		if (xmlRequest != null || pictureRequest != null)
		{
			if ( loadingTimeForTimeOut < Time.time )
			{
				AdManager.DebugLog( "Ad request timed out ERROR (xmlRequest : "+((xmlRequest!=null)? xmlRequest.url : "null") + " ; pictureRequest : "+((pictureRequest!=null)? pictureRequest.url : "null")+" ; loadingTimeForTimeOut : "+ loadingTimeForTimeOut +" ; Time.time : "+Time.time+" )", this, AdManager.DebugType.LOG );
				LoadFailed();
				return;
			}
			if (nextTimeRequestCheck < Time.time)
			{
				nextTimeRequestCheck = Time.time + requestCheckPeriod;
				// A picture request started by ParseXmlResponse is checked in the same pass, but
				// it is handled only once isDone is true.
				if (xmlRequest != null && xmlRequest.isDone)
				{
					ParseXmlResponse();
				}
				if (pictureRequest != null && pictureRequest.isDone)
				{
					LoadTextureFromResponse();
				}
			}
		}
	}


	/// <summary>
	/// The response is accepted only without a transport error and with the literal text
	/// "&lt;Ad&gt;"; the document's last child must be named Ad, and each child is read by name.
	/// </summary>
	protected void ParseXmlResponse()
	{
		AdManager.DebugLog( "... xmlRequest WWW returned..." + (((xmlRequest!=null) && string.IsNullOrEmpty(xmlRequest.error) && !string.IsNullOrEmpty(xmlRequest.text))?  xmlRequest.text : "Chaine nulle ou vide"), this, AdManager.DebugType.LOG );
		
		if ((xmlRequest != null)
		    && xmlRequest.isDone
		    && string.IsNullOrEmpty(xmlRequest.error)
		    && xmlRequest.text.Contains("<Ad>"))
		{
			AdManager.DebugLog( "Ad request NO ERROR: " + xmlRequest.text, this, AdManager.DebugType.LOG );
			XmlDocument xmlDoc = new XmlDocument();
			try { xmlDoc.LoadXml(xmlRequest.text); }
			catch (XmlException) { LoadFailed(); return; }
			
			if (xmlDoc != null)
			{
				XmlNode root = xmlDoc.LastChild;				
				if(root.Name == "Ad")
				{
					for(int i = 0; i < root.ChildNodes.Count; i++)
					{
						XmlNode node = root.ChildNodes[i];
						if(node != null)
						{
							// InnerText has already decoded entities once, so this also turns a
							// doubly encoded "&amp;amp;" into "&".
							string fieldString = node.InnerText.Replace("&amp;", "&");
							float tempFloat = 0f;
							
							switch(node.Name)
							{
							case "DispTime":
							{
								if ( float.TryParse( fieldString, out tempFloat ) )
								{
									// A negative duration becomes 0; text that does not parse
									// leaves the previous duration in place.
									displayDuration = (tempFloat < 0f)? 0f : tempFloat;
								}
								break;
							}
							case "NxtAdTime": //don't care
								break;
							case "Text":
							{
								adText = fieldString;
								break;
							}
							case "CreaURL":
							{
								string toCheckInUpper = fieldString.ToUpper();
								// The check is case-insensitive and matches anywhere in the URL,
								// so "x.jpg?v=2" passes; any other URL leaves pictureUrl empty and
								// the load fails below.
								if ( toCheckInUpper.Contains(".PNG") || toCheckInUpper.Contains(".JPG") || toCheckInUpper.Contains(".JPEG") )
								{
									pictureUrl = fieldString;
								}
								break;
							}
							case "MaxScale":
							{
								if ( float.TryParse( fieldString, out tempFloat ) )
								{
									maxScale = (tempFloat < 1f)? 1f : tempFloat;
								}
								break;
							}
							case "ClickURL":
							{
								clickUrl = fieldString;
								break;
							}
							case "Target":
							{
								adTarget = fieldString;
								break;
							}
							case "Error":
							{
								adError = fieldString;
								break;
							}
							
							default:
								AdManager.DebugLog( "Unknown node in XML : name => "+node.Name +" ; value : " + fieldString, this, AdManager.DebugType.LOG );
								break;
							}
						}
					}
					
					// A non-empty Error node fails the load even when a picture URL is present,
					// because it is checked first.
					if (!string.IsNullOrEmpty(adError))
					{
						AdManager.DebugLog( "Ad XML contains ERROR: " + adError, this, AdManager.DebugType.LOG );
						if (!string.IsNullOrEmpty(xmlRequest.text))
						{
							AdManager.DebugLog( "Ad request ERROR : XML contains error "+xmlRequest.text, this, AdManager.DebugType.LOG );
						}
						LoadFailed();
					}
					else if (string.IsNullOrEmpty(pictureUrl))
					{
						AdManager.DebugLog( "Ad XML does not contains pictureUrl ERROR", this, AdManager.DebugType.LOG );
						if (!string.IsNullOrEmpty(xmlRequest.text))
						{
							AdManager.DebugLog( "Ad request ERROR : XML contains error "+xmlRequest.text, this, AdManager.DebugType.LOG );
						}
						LoadFailed();
					}
					else
					{
						// Clearing xmlRequest stops the next poll from parsing the same response
						// again.
						xmlRequest = null;
						AdManager.DebugLog( "pictureUrl : " + pictureUrl, this, AdManager.DebugType.LOG );
						pictureRequest = new WWW(pictureUrl);
						if ( pictureRequest == null )
						{
							AdManager.DebugLog( "... pictureRequest WWW NULL ...", this, AdManager.DebugType.LOG );
							LoadFailed();
						}
						else
						{
							AdManager.DebugLog( "... pictureRequest WWW NOT NULL ...", this, AdManager.DebugType.LOG );
							adState = AdState.LOADING_PICTURE;
						}
					}
				}
				else
				{
					if (!string.IsNullOrEmpty(xmlRequest.text))
					{
						AdManager.DebugLog( "Ad request ERROR : no Ad node found in " + xmlRequest.text, this, AdManager.DebugType.LOG );
					}
					LoadFailed();
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(xmlRequest.text))
				{
					AdManager.DebugLog( "Ad request ERROR xmlDoc == null : text = " + xmlRequest.text, this, AdManager.DebugType.LOG );
				}
				LoadFailed();
			}
		}
		else
		{
			if (xmlRequest != null && xmlRequest.isDone)
			{
				AdManager.DebugLog( "Ad request ERROR: error = " + xmlRequest.error , this, AdManager.DebugType.LOG );
			}
			LoadFailed();
		}
	}

	protected void LoadTextureFromResponse()
	{
		// A picture 8 pixels or less on either side counts as a failure, just like a download
		// error.
		if ( pictureRequest != null && pictureRequest.isDone && string.IsNullOrEmpty(pictureRequest.error) && pictureRequest.texture != null && pictureRequest.texture.width > 8 && pictureRequest.texture.height > 8)
		{
			AdManager.DebugLog( "Ad Pix NO ERROR: width = " + pictureRequest.texture.width + " height = " + pictureRequest.texture.height, this, AdManager.DebugType.LOG );
			// The bytes go into adTexture, which takes the picture's size.
			pictureRequest.LoadImageIntoTexture(adTexture);
			
			AdProviderMMC.SavePictureInCache( pictureRequest.url, adTexture );
			AdProviderMMC.StorePixSavingDate( pictureRequest.url );

			// The rect is computed from the loaded dimensions, because the placeholder was 2x2.
			rectDisplay = ComputeRect(adTexture.width, adTexture.height);
			
			adGuiContent = new GUIContent(adTexture);

			AdManager.DebugLog( "adTexture : "+adTexture.ToString()
			                   +"\npictureRequest.url : "+pictureRequest.url
			                   +"\nadTexture.name : "+adTexture.name
			                   +"\nadTexture.width : "+adTexture.width
			                   +"\nadTexture.height : "+adTexture.height
			                   +"\nadTexture.texelSize : "+adTexture.texelSize
			                   +"\nrectDisplay : "+rectDisplay.ToString()
			                   , this, AdManager.DebugType.LOG );

			pictureRequest = null;
			// READY is set before OnLoadSuccess, so a handler can call DisplayAd at once.
			adState = AdState.READY;
			
			if ( OnLoadSuccess != null )
			{
				OnLoadSuccess( this );
			}
		}
		else
		{
			if (pictureRequest != null && pictureRequest.isDone)
				AdManager.DebugLog( "Ad picture request ERROR : error = " + pictureRequest.error, this, AdManager.DebugType.LOG );
			LoadFailed();
		}
	}
	
	/// <summary>
	/// Re-reads the layout from the current requester when there is one, otherwise keeps the old
	/// layout, then recomputes the rect for the current screen.
	/// </summary>
	public void ForceAdRectUpdate()
	{
		if ( AdManager.manager != null  && AdManager.manager.lastAdRequestFrom != null )
		{
			positionLayout = AdManager.manager.lastAdRequestFrom.bannerAdPositionLayout;
			pixelSizeBounds = AdManager.manager.lastAdRequestFrom.GetPixelSize();
			pixelOffset = AdManager.manager.lastAdRequestFrom.GetPixelOffset();
		}
		
		if ( adTexture != null )
		{
			rectDisplay = ComputeRect(adTexture.width, adTexture.height);
		}
	}
	
	protected Rect ComputeRect( int pixWidth, int pixHeight )
	{
		// bounded scale factor
		float scaleFactor = Mathf.Min( maxScale, pixelSizeBounds.x / pixWidth, pixelSizeBounds.y / pixHeight );
		
		Rect processedRect = new Rect();
		
		// Offsets are added from the left or top edge and subtracted from the right or bottom
		// edge; a centred axis adds the offset. A layout value not listed gives a zero rect.
		switch (positionLayout)
		{
		case AdManager.BannerAdPositionLayout.Middle_Centered:
			processedRect = new Rect( pixelOffset.x + ( Screen.width - scaleFactor*pixWidth ) / 2f, pixelOffset.y + ( Screen.height - scaleFactor*pixHeight )/2f, pixWidth*scaleFactor, pixHeight*scaleFactor );
			break;
		case AdManager.BannerAdPositionLayout.Middle_Left:
			processedRect = new Rect( pixelOffset.x, pixelOffset.y + ( Screen.height - scaleFactor*pixHeight )/2f, pixWidth*scaleFactor, pixHeight*scaleFactor );
			break;
		case AdManager.BannerAdPositionLayout.Middle_Right:
			processedRect = new Rect( -pixelOffset.x + ( Screen.width - scaleFactor*pixWidth ), pixelOffset.y+( Screen.height - scaleFactor*pixHeight )/2f, pixWidth*scaleFactor, pixHeight*scaleFactor );
			break;
		case AdManager.BannerAdPositionLayout.Bottom_Centered:
			processedRect = new Rect( pixelOffset.x + ( Screen.width - scaleFactor*pixWidth ) / 2f, -pixelOffset.y + ( Screen.height - scaleFactor*pixHeight ), pixWidth*scaleFactor, pixHeight*scaleFactor );
			break;
		case AdManager.BannerAdPositionLayout.Bottom_Left:
			processedRect = new Rect( pixelOffset.x, -pixelOffset.y + ( Screen.height - scaleFactor*pixHeight ), pixWidth*scaleFactor, pixHeight*scaleFactor );
			break;
		case AdManager.BannerAdPositionLayout.Bottom_Right:
			processedRect = new Rect( -pixelOffset.x + ( Screen.width - scaleFactor*pixWidth ), -pixelOffset.y + ( Screen.height - scaleFactor*pixHeight ), pixWidth*scaleFactor, pixHeight*scaleFactor );
			break;
		case AdManager.BannerAdPositionLayout.Top_Centered:
			processedRect = new Rect( pixelOffset.x + ( Screen.width - scaleFactor*pixWidth ) / 2f, pixelOffset.y, pixWidth*scaleFactor, pixHeight*scaleFactor );
			break;
		case AdManager.BannerAdPositionLayout.Top_Left:
			processedRect = new Rect( pixelOffset.x, pixelOffset.y, pixWidth*scaleFactor, pixHeight*scaleFactor );
			break;
		case AdManager.BannerAdPositionLayout.Top_Right:
			processedRect = new Rect( -pixelOffset.x + ( Screen.width - scaleFactor*pixWidth ), pixelOffset.y, pixWidth*scaleFactor, pixHeight*scaleFactor );
			break;
		}
		return processedRect;
	}

	/// <summary>
	/// Each load starts with fresh fields and a new placeholder texture; UnloadUnusedAssets frees
	/// textures no longer referenced.
	/// </summary>
	protected void ResetData()
	{
		pictureUrl = string.Empty;
		clickUrl = string.Empty;
		adTexture = new Texture2D(2, 2, TextureFormat.RGB24, false);
		adText = string.Empty;
		adTarget = string.Empty;
		adError = string.Empty;
		maxScale = 2f;
		
		adState = AdState.INACTIVE;
		
		Resources.UnloadUnusedAssets();
	}

	public AdState adState
	{
		get
		{
			return _adState;
		}
		protected set
		{
			_adState = value;
		}
	}

	public float displayDuration
	{
		get
		{
			return _displayDuration;
		}
		protected set
		{
			// Negative durations are stored as 0.
			_displayDuration = (value <0f)? 0f : value;
		}
	}

	public float lifeTime
	{
		get
		{
			// Reads 0 outside DISPLAY, so the timer in Update cannot fire before the ad is shown.
			return (adState == AdState.DISPLAY)? Time.time - displayStartTime : 0;
		}
	}

	public string GetDebugString()
	{
		return name + " : lifetime : " + lifeTime.ToString("00.00" )+ " ; state : " + adState.ToString();
	}

	protected void Update()
	{
		Update_CheckRequests();

		// With the close button active, the timer does not end the ad; only DrawCloseButton sets
		// DONE.
		if (useCloseButtonInsteadOfTimer && closeButtonTexture != null)
		{

		}
		else if ( lifeTime > displayDuration && adState == AdState.DISPLAY)
		{
			adState = AdState.DONE;
			if (OnDisplayDone != null)
				OnDisplayDone( this );
		}
	}

	
}
