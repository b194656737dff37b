/*
 * Remembers the last usable device orientation and, after a scene loads, briefly locks the screen
 * to it before handing control back to auto-rotation. Update watches Input.deviceOrientation and
 * calls UpdateKeptScreenOrientation, which records only portrait and landscape orientations that
 * Screen allows for auto-rotation. When shouldForceScreenOrientation is set, OnLevelWasLoaded
 * applies the recorded orientation. It then starts a coroutine that, two frames later, switches
 * back to AutoRotation once the forced orientation has taken hold. The instance persists across
 * scenes and is created on first access.
 */
using UnityEngine;
using System.Collections;

public class ScreenOrientationKeeper : MonoBehaviour_CustomBase {
    
    protected static ScreenOrientationKeeper _instance = null;
    public static ScreenOrientationKeeper instance {
        get {
            if (_instance == null)
            {
                GameObject singletonObject = new GameObject();
                singletonObject.name = "ScreenOrientationKeeper (AutoInstantiated)";
                singletonObject.AddComponent<ScreenOrientationKeeper>();
            }
            
            return _instance;
        }
        
        protected set
        {
            _instance = value;
        }
    }
    
    protected void Awake()
    {
        if (!_instance)
        {
            // The first instance records the current orientation at once, so a kept value exists
            // before any change is detected.
            _instance = this;
            DontDestroyOnLoad(gameObject);
            
            UpdateKeptScreenOrientation();
        }
        else
        {
            Destroy(this);
            return;
        }
    }
    
    
    // Force sreen orientation after app resume
    
    protected DeviceOrientation lastDeviceOrientationDetected;
    /// <summary>
    /// Defaults to Unknown, for which the forcing step clears the flag and changes nothing.
    /// </summary>
    public DeviceOrientation lastDeviceOrientationUsed;
    [HideInInspector] public bool shouldForceScreenOrientation = false;
    
    
    protected void Update()
    {
        
        // Acts only on a reading that differs from both the last detected and the last kept value.
        // Example: with Portrait kept, turning to LandscapeLeft records it as detected and, if
        // allowed, as kept. Turning back to Portrait matches the kept value and is ignored,
        // leaving the detected field at LandscapeLeft.
        if (Input.deviceOrientation != lastDeviceOrientationDetected && Input.deviceOrientation != lastDeviceOrientationUsed)
        {
            lastDeviceOrientationDetected = Input.deviceOrientation;
            UpdateKeptScreenOrientation();
        }
    }
    
    protected void OnLevelWasLoaded(int loadedLevelIndex)
    {
        // This method and the coroutine only clear the flag or keep it true, so forcing happens
        // only after other code has set it.
        if (shouldForceScreenOrientation)
        {
            // Unknown, face-up and face-down map to no screen orientation, so the flag is cleared.
            // For a portrait or landscape value whose auto-rotation is disallowed, the flag stays
            // true and the screen is left alone, yet the coroutine below still starts.
            switch(lastDeviceOrientationUsed)
            {
            case DeviceOrientation.Unknown:
                // Do nothing
                shouldForceScreenOrientation = false;
                break;
            case DeviceOrientation.FaceDown:
                // Do nothing
                shouldForceScreenOrientation = false;
                break;
            case DeviceOrientation.FaceUp:
                // Do nothing
                shouldForceScreenOrientation = false;
                break;
            case DeviceOrientation.LandscapeLeft:
                if (Screen.autorotateToLandscapeLeft)
                {
                    shouldForceScreenOrientation = true;
                    Screen.orientation = ScreenOrientation.LandscapeLeft;
                }
                break;
            case DeviceOrientation.LandscapeRight:
                if (Screen.autorotateToLandscapeRight)
                {
                    shouldForceScreenOrientation = true;
                    Screen.orientation = ScreenOrientation.LandscapeRight;
                }
                break;
            case DeviceOrientation.Portrait:
                if (Screen.autorotateToPortrait)
                {
                    shouldForceScreenOrientation = true;
                    Screen.orientation = ScreenOrientation.Portrait;
                }
                break;
            case DeviceOrientation.PortraitUpsideDown:
                if (Screen.autorotateToPortraitUpsideDown)
                {
                    shouldForceScreenOrientation = true;
                    Screen.orientation = ScreenOrientation.PortraitUpsideDown;
                }
                break;
            default:
                // Shouldn't happen. Do nothing...
                shouldForceScreenOrientation = false;
                break;
            }
            
            
            if (shouldForceScreenOrientation)
            {
                // Stopping first restarts the two-frame wait if a scene loads while an earlier
                // wait is pending.
                StopCoroutine("RestoreScreenAutoRotation_Coroutine");
                StartCoroutine("RestoreScreenAutoRotation_Coroutine");
            }
        }
    }
    
    
    protected IEnumerator RestoreScreenAutoRotation_Coroutine()
    {
        // Two frames pass before the check so the forced orientation has time to apply.
        yield return null;
        yield return null;
        if (shouldForceScreenOrientation)
        {
            switch(lastDeviceOrientationUsed)
            {
            case DeviceOrientation.Unknown:
                // Do nothing
                break;
            case DeviceOrientation.FaceDown:
                // Do nothing
                break;
            case DeviceOrientation.FaceUp:
                // Do nothing
                break;
            case DeviceOrientation.LandscapeLeft:
                // Auto-rotation is restored only once the screen reports the forced orientation;
                // otherwise the flag stays true and the next scene load forces it again.
                if (Screen.orientation == ScreenOrientation.LandscapeLeft)
                {
                    Screen.orientation = ScreenOrientation.AutoRotation;
                    shouldForceScreenOrientation = false;
                }
                break;
            case DeviceOrientation.LandscapeRight:
                if (Screen.orientation == ScreenOrientation.LandscapeRight)
                {
                    Screen.orientation = ScreenOrientation.AutoRotation;
                    shouldForceScreenOrientation = false;
                }
                break;
            case DeviceOrientation.Portrait:
                if (Screen.orientation == ScreenOrientation.Portrait)
                {
                    Screen.orientation = ScreenOrientation.AutoRotation;
                    shouldForceScreenOrientation = false;
                }
                break;
            case DeviceOrientation.PortraitUpsideDown:
                if (Screen.orientation == ScreenOrientation.PortraitUpsideDown)
                {
                    Screen.orientation = ScreenOrientation.AutoRotation;
                    shouldForceScreenOrientation = false;
                }
                break;
            default:
                // Shouldn't happen. Do nothing...
                break;
            }
        }
    }
    
    public void UpdateKeptScreenOrientation()
    {
        // Unknown, face-up and face-down readings keep the previous value, so laying the device
        // flat does not lose the last upright orientation.
        switch(Input.deviceOrientation)
        {
            case DeviceOrientation.Unknown:
                // Do nothing, keep last orientation
                break;
            case DeviceOrientation.FaceDown:
                // Do nothing, keep last orientation
                break;
            case DeviceOrientation.FaceUp:
                // Do nothing, keep last orientation
                break;
            case DeviceOrientation.LandscapeLeft:
                // An orientation is kept only if Screen allowed auto-rotation to it at the moment
                // it was seen.
                if (Screen.autorotateToLandscapeLeft)
                {
                    lastDeviceOrientationUsed = Input.deviceOrientation;
                }
                break;
            case DeviceOrientation.LandscapeRight:
                if (Screen.autorotateToLandscapeRight)
                {
                    lastDeviceOrientationUsed = Input.deviceOrientation;
                }
                break;
            case DeviceOrientation.Portrait:
                if (Screen.autorotateToPortrait)
                {
                    lastDeviceOrientationUsed = Input.deviceOrientation;
                }
                break;
            case DeviceOrientation.PortraitUpsideDown:
                if (Screen.autorotateToPortraitUpsideDown)
                {
                    lastDeviceOrientationUsed = Input.deviceOrientation;
                }
                break;
            default:
                // Shouldn't happen. Do nothing...
                break;
        }
    }
}
