/*
 * Plays looping background music through two audio sources and cross-fades between them. The
 * manager is found in the scene or created on first access, and it owns both sources.
 * LoadNewMusicNow swaps the clip on the current source at once. LoadNewMusic instead starts the
 * new clip silent on the other source, and the SwitchToNewMusic coroutine swaps the two references
 * and fades one in while the other fades out. Every applied volume is a clip's target volume times
 * a shared multiplier, which DecreaseTemporarilyVolume and RestoreVolume toggle. Mute state
 * follows the options manager's music flag, read in Init and then pushed through its change event.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Manage music playing.
/// </summary>
public class MainMusicManager : MonoBehaviour_CustomBase {
    
    /// <summary>
    /// Describes a background music.
    /// </summary>
    [System.Serializable]
    public class BackgroundMusic
    {
        public string musicName;
        public AudioClip audioClip;
        [Range(0,1)] public float volume = 1;
    }

	/// <summary>
	/// Describes the audioSource used for background music.
	/// </summary>
	[System.Serializable]
	public class BackgroundMusicAudioSource
	{
		public AudioSource audioSource;
		/// <summary>
		/// Per-clip volume before the shared multiplier; every volume update multiplies it by
		/// volumeMultiplier instead of storing the product.
		/// </summary>
		[HideInInspector] public float targetVolume = 1;

		public BackgroundMusicAudioSource(AudioSource _audioSource)
		{
			audioSource = _audioSource;
		}
	}
    
	/// <summary>
	/// currentMusic is the audible or fading-in source and otherMusic the idle or fading-out one;
	/// SwitchToNewMusic swaps these two objects, so neither field stays tied to one AudioSource.
	/// </summary>
	public BackgroundMusicAudioSource currentMusic;
	public BackgroundMusicAudioSource otherMusic;
    private const float volumeMultiplierMax = 1;
    [Range(0,1)] public float volumeMultiplierMin = 0.7f;
    /// <summary>
    /// Example: a targetVolume of 0.8 with the multiplier lowered to the default minimum 0.7 gives
    /// a source volume of 0.56.
    /// </summary>
    private float volumeMultiplier = volumeMultiplierMax; // 0 : music is silent, 1 : default sound
    
    /// <summary>
    /// Defines how long the transition between two musics can last
    /// </summary>
    [Range(0,10)] public float transitionDuration = 1;
    /// <summary>
    /// A default music played at start.
    /// </summary>
    public bool playBackgroundMusicAtStart = true;
    public BackgroundMusic backgroundMusicAtStart;
    private bool initialized = false;

    private static MainMusicManager _manager;
	public bool dontDestroyOnLoad;
    public static MainMusicManager manager {
        get {
            if (_manager==null) {
                _manager = FindObjectOfType<MainMusicManager>();
            }

			if (_manager==null)
			{
				// The object is created inactive so the component's Awake, which calls Init and
				// dereferences both sources, is deferred until the sources are assigned; Awake
				// then runs at SetActive(true) and registers the instance.
				GameObject newManagerGameObject = new GameObject("MainMusicManager (AutoInstantiated)");
				newManagerGameObject.SetActive(false);
				AudioSource newManagerGameObjectAudioSource = newManagerGameObject.AddComponent<AudioSource>();
				newManagerGameObjectAudioSource.loop = true;
				AudioSource newManagerGameObjectAudioSource2 = newManagerGameObject.AddComponent<AudioSource>();
				newManagerGameObjectAudioSource2.loop = true;

				MainMusicManager newManager = newManagerGameObject.AddComponent<MainMusicManager>();
				newManager.currentMusic = new BackgroundMusicAudioSource(newManagerGameObjectAudioSource);
				newManager.otherMusic = new BackgroundMusicAudioSource(newManagerGameObjectAudioSource2);
				newManagerGameObject.SetActive(true);
				_manager = newManager;
			}

			if (_manager!=null)
			{
            	// Init is guarded by the initialized flag, so calling it on every access does work
            	// only the first time.
            	_manager.Init();
			}

            return _manager;
        }
        private set
        {
            _manager = value;
        }
    }
    
    public void Awake()
    {
        if (!_manager || _manager == this)
        {
            _manager = this;
            Init();

			if (dontDestroyOnLoad)
			{
            	DontDestroyOnLoad(gameObject);
			}
            
        }
        else
        {
            // Only the duplicate component is removed; its GameObject stays in the scene.
            Destroy(this);
            return;
        }
    }

	public void Start()
	{
		if (playBackgroundMusicAtStart)
		{
			if (backgroundMusicAtStart!=null)
			{
				if (backgroundMusicAtStart.audioClip!=null)
				{
					LoadNewMusicNow(backgroundMusicAtStart);
				}
			}
		}
	}
    
    protected void Init()
    {
        if (!initialized)
        {
            
			// Requires OptionsManager, whose getter creates one when none exists; the subscription
			// below happens once per instance because of the initialized guard.
			currentMusic.audioSource.mute = !OptionsManager.manager.isMusicOn;
			currentMusic.audioSource.loop = true;
			currentMusic.audioSource.playOnAwake = false;

			otherMusic.audioSource.mute = !OptionsManager.manager.isMusicOn;
			otherMusic.audioSource.loop = true;
			otherMusic.audioSource.playOnAwake = false;

            OptionsManager.onMusicStatusHasChanged += OnMusicStatusHasChanged;

            initialized = true;
        }
    }
    
    public void OnDestroy()
    {
        // Also runs for duplicates removed in Awake, which never subscribed; removing a handler
        // that is not attached has no effect.
        OptionsManager.onMusicStatusHasChanged -= OnMusicStatusHasChanged;
    }
    
    public void OnMusicStatusHasChanged(bool isMusicEnabled)
    {
		currentMusic.audioSource.mute = !isMusicEnabled;
		otherMusic.audioSource.mute = !isMusicEnabled;
    }
    
    /// <summary>
    /// Load and play a new music immediatly.
    /// </summary>
    /// <param name="newBackgroundMusic">New background music.</param>
    public void LoadNewMusicNow(BackgroundMusic newBackgroundMusic)
    {
        // Cut transition if there was one
        StopCoroutine("SwitchToNewMusic");
		otherMusic.audioSource.Stop();

		// Asking for the clip that is already loaded does not restart it; only its volume is
		// updated below.
		if (newBackgroundMusic.audioClip!=currentMusic.audioSource.clip)
		{
			currentMusic.audioSource.Stop();
		}

		currentMusic.targetVolume = newBackgroundMusic.volume;
		currentMusic.audioSource.volume = currentMusic.targetVolume * volumeMultiplier;

		// The same clip is also replayed when its source is stopped, for example after an earlier
		// cross-fade stopped this source.
		if (newBackgroundMusic.audioClip!=currentMusic.audioSource.clip || !currentMusic.audioSource.isPlaying)
		{
			currentMusic.audioSource.clip = newBackgroundMusic.audioClip;
			currentMusic.audioSource.Play();
		}
    }

    /// <summary>
    /// Load a new music and play it with a smooth transition.
    /// </summary>
    /// <param name="newBackgroundMusic">New background music.</param>
    public void LoadNewMusic(BackgroundMusic newBackgroundMusic)
    {
        // Cut transition if there was one
        StopCoroutine("SwitchToNewMusic");
		otherMusic.audioSource.Stop();

		otherMusic.targetVolume = newBackgroundMusic.volume;
		otherMusic.audioSource.clip = newBackgroundMusic.audioClip;
		// Starts at 0 so the coroutine can ramp it up; any running transition was cut above and
		// its fading-out source stopped.
		otherMusic.audioSource.volume = 0;
		otherMusic.audioSource.Play();
		
        StartCoroutine("SwitchToNewMusic");
    }

    public IEnumerator SwitchToNewMusic()
	{
		BackgroundMusicAudioSource tempBgm = currentMusic;
		currentMusic = otherMusic;
		otherMusic = tempBgm;


		// Read from the previous current source at the moment of the swap, so a cut transition
		// fades out from whatever level it had reached.
		float otherMusicStartVolume = otherMusic.audioSource.volume;
		float startTransitionTime = Time.time;
		float endTransitionTime = startTransitionTime+transitionDuration;

		// With transitionDuration 0 the loop is skipped, which avoids the division below, and the
		// lines after it apply the target volume at once.
		while (Time.time<endTransitionTime)
		{
			float easeCompletion = Mathf.Clamp01((Time.time-startTransitionTime)/transitionDuration);
			// Both curves read volumeMultiplier every frame, so a multiplier change during a fade
			// takes effect on the next frame.
			currentMusic.audioSource.volume = Easing.Circular.easeOut(easeCompletion)*currentMusic.targetVolume*volumeMultiplier;
			otherMusic.audioSource.volume = (1f-Easing.Circular.easeOut(easeCompletion))*otherMusicStartVolume*volumeMultiplier;

            yield return null;
        }

		currentMusic.audioSource.volume = currentMusic.targetVolume*volumeMultiplier;
		otherMusic.audioSource.Stop();

    }

    public void DecreaseTemporarilyVolume()
    {
        volumeMultiplier = volumeMultiplierMin;
		// While a fade runs, the coroutine sets the volumes, so the new multiplier is applied here
		// only when the second source is not playing.
		if (!otherMusic.audioSource.isPlaying)
		{
			currentMusic.audioSource.volume = currentMusic.targetVolume*volumeMultiplier;
		}
    }

    public void RestoreVolume()
    {
        volumeMultiplier = volumeMultiplierMax;
		if (!otherMusic.audioSource.isPlaying)
		{
			currentMusic.audioSource.volume = currentMusic.targetVolume*volumeMultiplier;
		}
    }
}
