// The wall breaker's scene, built from the project's classes as the engine loads a scene: each root object is built
// inactive, its components added and their fields set (the values a designer would give in the editor), then the roots
// are activated (Awake/OnEnable); Start and the frames follow when the host runs frames.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class WallBreakerScene
{
	public WallBreaker_GlobalGameManager gameManager;
	public WallBreaker_GuiManager gui;
	public WallBreaker_GameModeManager[] modes;      // [0] "Classic", [1] "Expert" (complete version only)
	public CircularSliderInput sliderInput;
	public Camera gameCamera, coolCamera;
	public OptionsManager options;
	public MainMusicManager music;
	public AdManager adManager;
	public AdProviderMMC adProvider;
	public Ad bottomBanner;
	public GameObject ballPrefab;
	public GameObject[] brickPrefabs;                // "Brick", "Brick Spawner", "Brick Speed", "Brick Reset": the form each starts with

	public const float WallRadius = 3f;

	public static WallBreakerScene Build()
	{
		var s = new WallBreakerScene();
		var roots = new List<GameObject>();
		GameObject Root(string name) { var go = new GameObject(name); go.SetActive(false); roots.Add(go); return go; }

		// Options and music (first: the music manager reads the options in its Awake).
		s.options = Root("Options").AddComponent<OptionsManager>();
		s.options.options = new List<OptionsManager.Option> { Option(OptionsManager.OPTION_MUSIC), Option(OptionsManager.OPTION_SOUNDS) };
		GameObject musicObject = Root("Music");
		s.music = musicObject.AddComponent<MainMusicManager>();
		s.music.currentMusic = new MainMusicManager.BackgroundMusicAudioSource(musicObject.AddComponent<AudioSource>());
		s.music.otherMusic = new MainMusicManager.BackgroundMusicAudioSource(musicObject.AddComponent<AudioSource>());
		s.music.backgroundMusicAtStart = new MainMusicManager.BackgroundMusic { musicName = "Theme", volume = 0.8f, audioClip = AudioClip.Create("Theme", 44100 * 90, 2, 44100, false) };
		s.music.dontDestroyOnLoad = true;

		// Ads: the manager, its TorsaLix provider (one interstitial, two banners that take turns).
		GameObject ads = Root("AdManager");
		s.adManager = ads.AddComponent<AdManager>();
		s.adManager.applicationNameOnServer = "WallBreaker";
		s.adProvider = ads.AddComponent<AdProviderMMC>();
		s.adProvider.intersticialAd = Child("Interstitial", ads.transform).AddComponent<AdProviderMMC_Ad>();
		s.adProvider.bannerAd_Current = Child("Banner A", ads.transform).AddComponent<AdProviderMMC_Ad>();
		s.adProvider.bannerAd_Next = Child("Banner B", ads.transform).AddComponent<AdProviderMMC_Ad>();
		s.adManager.adProvider_TorsaLix = s.adProvider;

		// Cameras: the game camera above the board looking down (-Y, screen up = +Z); the menu's "cool" camera at an angle.
		s.gameCamera = Root("Game Camera").AddComponent<Camera>();
		s.gameCamera.tag = "MainCamera";
		s.gameCamera.transform.position = new Vector3(0f, 9f, 0f);
		s.gameCamera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		s.coolCamera = Root("Cool Camera").AddComponent<Camera>();
		s.coolCamera.transform.position = new Vector3(0f, 6f, -7f);
		s.coolCamera.transform.rotation = Quaternion.LookRotation(-s.coolCamera.transform.position, Vector3.up);

		// The touch ring around the board: turning a finger around the centre turns the wall as much.
		s.sliderInput = Root("Slider Input").AddComponent<CircularSliderInput>();
		s.sliderInput.circularInputType = CircularSliderInput.CircularInputType.BETWEEN_INNER_AND_OUTER_RADIUSES;
		s.sliderInput.innerRadius = 0.5f;
		s.sliderInput.outerRadius = 2f * WallRadius - 0.5f;
		s.sliderInput.cameraUsedForInputs = s.gameCamera;

		// Prefabs: a ball, and bricks that each hold one form of every kind. A special brick, once hit, comes back with the
	// next form (ball spawn, speed, respawn all), and at last as a plain brick, which stays plain.
		s.ballPrefab = EngineHost.CreatePrefab("Ball");
		Ball_Base ball = s.ballPrefab.AddComponent<Ball_Base>();
		ball.collisionRadius = 0.25f;
		ball.targetSpeed = 3f;
		s.brickPrefabs = new[] { BrickPrefab("Brick", 0), BrickPrefab("Brick Spawner", 1), BrickPrefab("Brick Speed", 2), BrickPrefab("Brick Reset", 3) };

		// Game modes, each with its own bricks on a circle around the centre.
		GameObject modesRoot = Root("Game Modes");
		s.modes = new[]
		{
			GameMode(s, modesRoot.transform, "Classic", WallBreaker_GameModeManager.Difficulty.EASY, 3f, "BBBBBPBBBSBBBBBBBBR"),
			GameMode(s, modesRoot.transform, "Expert", WallBreaker_GameModeManager.Difficulty.HARD, 4.5f, "BPBSBPBRBPBSBPBBSBR"),
		};
		s.modes[1].availableOnlyInCompleteVersion = true;

		// GUI (NGUI): the screens and their labels; buttons are plain objects the manager shows or hides.
		GameObject guiRoot = Root("GUI");
		s.gui = guiRoot.AddComponent<WallBreaker_GuiManager>();
		WallBreaker_GuiManager g = s.gui;
		g.screen_MainMenu = Child("Main Menu", guiRoot.transform);
		g.screen_OptionsMenu = Child("Options Menu", guiRoot.transform);
		g.screen_HelpMenu = Child("Help Menu", guiRoot.transform);
		g.screen_Playing = Child("Playing", guiRoot.transform);
		g.screen_Pause = Child("Pause", guiRoot.transform);
		g.screen_GameOver = Child("Game Over", guiRoot.transform);
		Transform menu = g.screen_MainMenu.transform;
		g.mainMenu_GameModeLabel = Label("Mode Name", menu);
		g.mainMenu_GameModeNumber = Label("Mode Number", menu);
		g.mainMenu_PlayButton = Child("Play Button", menu);
		g.mainMenu_ModeInfosDisplay = Child("Mode Infos", menu);
		g.mainMenu_ScoreLabel_Best = Label("Best Score", g.mainMenu_ModeInfosDisplay.transform);
		g.mainMenu_TimeLabel_Best = Label("Best Time", g.mainMenu_ModeInfosDisplay.transform);
		g.mainMenu_DifficultyDisplay_EASY = Child("Easy", g.mainMenu_ModeInfosDisplay.transform);
		g.mainMenu_DifficultyDisplay_MEDIUM = Child("Medium", g.mainMenu_ModeInfosDisplay.transform);
		g.mainMenu_DifficultyDisplay_HARD = Child("Hard", g.mainMenu_ModeInfosDisplay.transform);
		g.mainMenu_AvailableInCompleteVersion_Display = Child("Complete Version Only", menu);
		g.mainMenu_AvailableInCompleteVersion_StoreButton_IOS = Child("App Store Button", g.mainMenu_AvailableInCompleteVersion_Display.transform);
		g.mainMenu_AvailableInCompleteVersion_StoreButton_ANDROID = Child("Play Store Button", g.mainMenu_AvailableInCompleteVersion_Display.transform);
		g.playing_ScoreLabel = Label("Score", g.screen_Playing.transform);
		g.playing_TimeLabel = Label("Time", g.screen_Playing.transform);
		Transform over = g.screen_GameOver.transform;
		g.gameOver_GameModeLabel = Label("Mode Name", over);
		g.gameOver_ScoreLabel = Label("Score", over);
		g.gameOver_TimeLabel = Label("Time", over);
		g.gameOver_ScoreLabel_Best = Label("Best Score", over);
		g.gameOver_TimeLabel_Best = Label("Best Time", over);

		// The bottom banner: shown with the menus, hidden while playing.
		GameObject banner = Root("Bottom Banner");
		s.bottomBanner = banner.AddComponent<Ad>();
		s.bottomBanner.adPlacementName = "Bottom Banner";
		s.bottomBanner.adSize = new Vector2(1f, 0.15f);
		s.bottomBanner.bannerAdPositionLayout = AdManager.BannerAdPositionLayout.Bottom_Centered;
		s.bottomBanner.preferredBannerType = AdManager.BannerAdType.Universal_Banner_320x50;
		g.bottomBannerAdvertising = banner;

		// The game manager: cameras, GUI and modes.
		s.gameManager = Root("Game Manager").AddComponent<WallBreaker_GlobalGameManager>();
		s.gameManager.gameCamera = s.gameCamera;
		s.gameManager.coolCamera = s.coolCamera;
		s.gameManager.guiManager = s.gui;
		s.gameManager.gameModes = s.modes;

		// The scene is loaded: every object wakes up.
		foreach (GameObject root in roots)
			root.SetActive(true);
		return s;
	}

	// One game mode: its bricks manager, a bricks path on a circle (one brick space per unit of length), the ball's spawn point.
	static WallBreaker_GameModeManager GameMode(WallBreakerScene s, Transform parent, string name, WallBreaker_GameModeManager.Difficulty difficulty, float ballSpeed, string bricks)
	{
		GameObject modeObject = Child(name, parent);
		var mode = modeObject.AddComponent<WallBreaker_GameModeManager>();
		mode.gameModeName = name;
		mode.difficulty = difficulty;
		mode.sliderInput = s.sliderInput;
		mode.gameCamera = s.gameCamera;
		mode.waitingInertialSpeed = 0.5f;   // the wall turns slowly behind the menu
		mode.positionLerp = 10f;
		mode.ballPrefab = s.ballPrefab;
		mode.ballInitialSpeed = ballSpeed;
		mode.ballSpawnAngleInDegrees = -90f;
		mode.ballSpawnPlaceholder = Child("Ball Spawn", modeObject.transform).transform;
		mode.additionnalBallSpawns = new List<WallBreaker_GameModeManager.BallSpawn>();
		mode.delayBetweenParticleAndBallSpawn = 1f;
		mode.timeBeforeGameIsOver = 1f;

		mode.bricksManager = Child("Bricks", modeObject.transform).AddComponent<BricksManager>();
		mode.bricksManager.brickSideTrajectoryAngleFromPath = 45f;
		GameObject pathObject = Child("Wall", mode.bricksManager.transform);
		var circle = pathObject.AddComponent<SmoothPathCircular>();
		circle.circleCenter = Child("Centre", pathObject.transform).transform;
		circle.radius = WallRadius;
		circle.lookTowardCenter = true;
		circle.RecalculatePathLength();     // the path length the editor computed and saved
		var path = pathObject.AddComponent<BricksManager_BricksPath>();
		path.smoothPath = circle;
		path.brickSize = 1f;
		path.inputSpeedMultiplier = 1f;
		path.configWithPrefabs = new List<GameObject>();
		foreach (char c in bricks)         // B: plain, S: ball spawner, P: speed, R: respawn all
			path.configWithPrefabs.Add(s.brickPrefabs["BSPR".IndexOf(c)]);
		return mode;
	}

	static GameObject BrickPrefab(string name, int initialForm)
	{
		GameObject prefab = EngineHost.CreatePrefab(name);
		var brick = prefab.AddComponent<Brick_RespawnAfterTimeWithDifferentForm>();
		brick.respawnTime_Min = 1f;
		brick.respawnTime_Max = 20f;
		brick.initialBrickFormIndex = initialForm;

		var plain = Form<Brick_Form>("Form Plain", prefab, 1, 3f);
		plain.indexFormIncrementOnRespawn = 0;
		var spawner = Form<Brick_Form_BallSpawn>("Form Ball Spawn", prefab, 2, 4f);
		var speed = Form<Brick_Form_BallSpeedModifier>("Form Speed", prefab, 3, 3f);
		speed.speedStepOnBounceMultiplier = 0.25f;
		var respawnAll = Form<Brick_Form_RespawnAllBricks>("Form Respawn All", prefab, 5, 6f);
		respawnAll.automaticallyChangeFormAfterTime = true;  // back to plain if not hit in time
		respawnAll.changeFormTime = 6f;
		brick.brickForms = new Brick_Form[] { plain, spawner, speed, respawnAll };
		return prefab;
	}

	static T Form<T>(string name, GameObject brick, int score, float respawnTimeIncrease) where T : Brick_Form
	{
		T form = Child(name, brick.transform).AddComponent<T>();
		form.scoreForHit = score;
		form.respawnTimeIncreaseAmount = respawnTimeIncrease;
		form.indexFormIncrementOnRespawn = 1;
		return form;
	}

	// A child object, parented at once so that it wakes up with its (inactive) root.
	static GameObject Child(string name, Transform parent)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	static UILabel Label(string name, Transform parent)
	{
		return Child(name, parent).AddComponent<UILabel>();
	}

	// An option as the scene stores it (name and default; its constructor, which writes the player's prefs, is not run).
	static OptionsManager.Option Option(string name)
	{
		var option = (OptionsManager.Option)RuntimeHelpers.GetUninitializedObject(typeof(OptionsManager.Option));
		option.name = name;
		option.defaultValue = true;
		return option;
	}
}
