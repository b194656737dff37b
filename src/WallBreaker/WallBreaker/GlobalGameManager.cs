/*
 * Central game controller that owns the current GameState, the list of game modes and the index of
 * the selected mode, which is saved in PlayerPrefs and read back on every access. Assigning
 * gameState runs every side effect of that state: it switches between coolCamera and gameCamera,
 * resets, pauses or resumes the selected mode and adjusts the music volume, then raises
 * onGameStateChange. Score, time and game-over events from each mode are forwarded through this
 * object. Init wires those events up and then hands this object to the GUI manager, which
 * subscribes to the resulting events.
 */
using UnityEngine;

public class WallBreaker_GlobalGameManager : MonoBehaviour_CustomBase
{
	/// <summary>
	/// PlayerPrefs key under which the selected mode index is kept across sessions.
	/// </summary>
	public const string playerPrefsGamemodeIndexLastUsedCode = "LAST_GAMEMODE_INDEX_USED";

	public Camera gameCamera = null;
	public Camera coolCamera = null;

	public MinimalFieldOfViewConservationOnOrientationChange minimalFieldOfViewConservationOnOrientationChange = null;
	public RotationChangeOnOrientationChange rotationChangeOnOrientationChange = null;

	public WallBreaker_GuiManager guiManager = null;

	public enum GameState
	{
		WAITING, PLAYING, PAUSE, GAME_OVER, OPTIONS, HELP
	};

	/// <summary>
	/// Backing field; change the state only through the gameState setter, so that its side effects
	/// and event run.
	/// </summary>
	private GameState _gameState = GameState.WAITING;

	public WallBreaker_GameModeManager[] gameModes = null;

	public bool initAtStart = true;

	//_____________________________________________________
	public delegate void OnScoreChange(int newScore);
	public event OnScoreChange onScoreChange = null;

	//_____________________________________________________
	public delegate void OnTimeChange(float newTime);
	public event OnTimeChange onTimeChange = null;

	//_____________________________________________________
	public delegate void OnGameStateChange(GameState newGameState);
	public event OnGameStateChange onGameStateChange = null;

	//_____________________________________________________
	public delegate void OnGameModeChange(WallBreaker_GameModeManager newGameMode, int newGameModeIndex);
	public event OnGameModeChange onGameModeChange = null;

	//_____________________________________________________
	protected void Start()
	{
		// With initAtStart turned off, Init has to be called explicitly.
		if (initAtStart)
			Init();
	}

	//_____________________________________________________
	public void Init()
	{
		// Screen.sleepTimeout is in seconds, so the screen may dim after ten minutes without user
		// interaction.
		Screen.sleepTimeout = 600;

		// Every non-null mode gets its events forwarded, but only the mode at the saved index is
		// activated and initialized; the others are deactivated.
		for (int i = 0; i < gameModes.Length; i++)
		{
			if (gameModes[i] != null)
			{
				gameModes[i].onGameOver += OnGameIsOver;
				gameModes[i].onScoreChange += ScoreHasChanged;
				gameModes[i].onTimeChange += TimeHasChanged;
				if (i == gameModeIndex)
				{
					gameModes[i].gameObject.SetActive(true);
					gameModes[i].InitIfNecessary();
				}
				else
					gameModes[i].gameObject.SetActive(false);
			}
		}

		// Reassigning the current state runs its setter, so the cameras, the mode and the music
		// match the starting state and listeners receive an initial event.
		gameState = gameState;

		if (guiManager != null)
			guiManager.Init(this);
	}

	//_____________________________________________________
	protected void OnEnable()
	{
		UpdateEventDispatcher.AddUpdateDelegate(SystemEventUpdate);
	}

	//_____________________________________________________
	protected void OnDisable()
	{
		UpdateEventDispatcher.RemoveUpdateDelegate(SystemEventUpdate);
	}

	//_____________________________________________________
	public void OnApplicationPause(bool willBePaused)
	{
		// Unity calls this when the app goes to the background; only a running game is paused, and
		// other states are left as they are.
		if (willBePaused && gameState == GameState.PLAYING)
			gameState = GameState.PAUSE;
	}

	//_____________________________________________________
	protected void ScoreHasChanged(int newScore)
	{
		if (onScoreChange != null)
			onScoreChange(newScore);
	}

	//_____________________________________________________
	protected void TimeHasChanged(float newTime)
	{
		if (onTimeChange != null)
			onTimeChange(newTime);
	}

	//_____________________________________________________
	protected void OnGameIsOver()
	{
		gameState = GameState.GAME_OVER;
	}

	//_____________________________________________________
	protected void SystemEventUpdate()
	{
		// Polled each update through UpdateEventDispatcher. The first press moves PLAYING to
		// PAUSE, so holding the key does not repeat the change.
		if (Input.GetKey(KeyCode.Menu))
		{
			switch (gameState)
			{
				case GameState.PLAYING:
				{
					gameState = GameState.PAUSE;
					break;
				}
				default: break;
			}
		}

		if (Input.GetKey(KeyCode.Escape))
		{
			switch (gameState)
			{
				case GameState.PLAYING:
				{
					gameState = GameState.PAUSE;
					break;
				}
				case GameState.WAITING:
				{
					// Escape on the main menu quits the app; in the other menus, in pause and at
					// game over it does nothing.
					Application.Quit();
					break;
				}
				default: break;
			}
		}
	}

	#region GameState
	//_____________________________________________________
	public GameState gameState
	{
		get { return _gameState; }
		protected set
		{
			_gameState = value;
			// WAITING, OPTIONS and HELP share the same setup: the selected mode is reset and shown
			// behind the menu, with coolCamera on, gameCamera off and normal volume.
			switch (_gameState)
			{
				case GameState.WAITING:
					{
						if (gameMode != null)
						{
							gameMode.ResetGameForWaiting();
							gameMode.gameObject.SetActive(true);
						}

						if (coolCamera != null)
							coolCamera.gameObject.SetActive(true);

						if (gameCamera != null)
							gameCamera.gameObject.SetActive(false);

						if (MainMusicManager.manager != null)
							MainMusicManager.manager.RestoreVolume();
					}
					break;
				case GameState.OPTIONS:
					{
						if (gameMode != null)
						{
							gameMode.ResetGameForWaiting();
							gameMode.gameObject.SetActive(true);
						}

						if (coolCamera != null)
							coolCamera.gameObject.SetActive(true);

						if (gameCamera != null)
							gameCamera.gameObject.SetActive(false);

						if (MainMusicManager.manager != null)
							MainMusicManager.manager.RestoreVolume();
					}
					break;
				case GameState.HELP:
					{
						if (gameMode != null)
						{
							gameMode.ResetGameForWaiting();
							gameMode.gameObject.SetActive(true);
						}

						if (coolCamera != null)
							coolCamera.gameObject.SetActive(true);

						if (gameCamera != null)
							gameCamera.gameObject.SetActive(false);

						if (MainMusicManager.manager != null)
							MainMusicManager.manager.RestoreVolume();
					}
					break;
				case GameState.PLAYING:
					{
						// Entering PLAYING switches to gameCamera, refits its field of view and
						// rotation to the current screen, then resumes the mode.
						if (coolCamera != null)
							coolCamera.gameObject.SetActive(false);

						if (gameCamera != null)
							gameCamera.gameObject.SetActive(true);

						if (minimalFieldOfViewConservationOnOrientationChange != null)
							minimalFieldOfViewConservationOnOrientationChange.AdaptFovToNewDimensions();

						if (rotationChangeOnOrientationChange != null)
							rotationChangeOnOrientationChange.AdaptRotation();

						if (gameMode != null)
							gameMode.ResumeGame();

						if (MainMusicManager.manager != null)
							MainMusicManager.manager.RestoreVolume();
					}
					break;
				case GameState.PAUSE:
					{
						// PAUSE keeps gameCamera on and lowers the music while the mode is paused.
						if (coolCamera != null)
							coolCamera.gameObject.SetActive(false);

						if (gameCamera != null)
							gameCamera.gameObject.SetActive(true);

						if (gameMode != null)
							gameMode.PauseGame();

						if (MainMusicManager.manager != null)
							MainMusicManager.manager.DecreaseTemporarilyVolume();
					}
					break;
				case GameState.GAME_OVER:
					{
						// GAME_OVER only switches cameras and lowers the music; the mode is
						// neither paused nor reset here.
						if (coolCamera != null)
							coolCamera.gameObject.SetActive(false);

						if (gameCamera != null)
							gameCamera.gameObject.SetActive(true);

						if (MainMusicManager.manager != null)
							MainMusicManager.manager.DecreaseTemporarilyVolume();
					}
					break;
				default:
					{
						Debug.LogWarning("Should not be in default state");
					}
					break;
			}

			// Listeners are notified after every side effect above, so they see the finished
			// setup.
			if (onGameStateChange != null)
				onGameStateChange(_gameState);
		}
	}
	#endregion

	#region GameMode
	//_____________________________________________________
	public WallBreaker_GameModeManager gameMode
	{
		get { return gameModes[gameModeIndex]; }
	}

	//_____________________________________________________
	public int gameModeIndex
	{
		// Read from PlayerPrefs on each access, with 0 when nothing has been saved, so the
		// selection survives restarts.
		get { return PlayerPrefs.GetInt(playerPrefsGamemodeIndexLastUsedCode, 0); }
		protected set
		{
			// Mode changes are refused outside WAITING: a warning is logged and the index stays as
			// it was.
			if (gameState != GameState.WAITING)
			{
				Debug.LogWarning("The GameMode should not change in an other GameState than WAITING");
				return;
			}

			if(gameMode != null)
				gameMode.gameObject.SetActive(false);

			// The value is clamped to the array bounds before saving; for example, 7 with three
			// modes is stored as 2.
			PlayerPrefs.SetInt(playerPrefsGamemodeIndexLastUsedCode, Mathf.Clamp(value, 0, gameModes.Length - 1));

			// The newly selected mode is set up and shown in its waiting state before listeners
			// hear of the change.
			if (gameMode != null)
			{
				gameMode.InitIfNecessary();
				gameMode.ResetGameForWaiting();
				gameMode.gameObject.SetActive(true);
			}

			if (onGameModeChange != null)
				onGameModeChange(gameMode, gameModeIndex);
		}
	}

	//_____________________________________________________
	public void SetGameModeToNext()
	{
		// Wraps around: with three modes, index 2 moves to 0.
		gameModeIndex = (gameModeIndex + 1) % gameModes.Length;
	}

	//_____________________________________________________
	public void SetGameModeToPrevious()
	{
		// Adding Length keeps the left operand non-negative, because -1 % 3 is -1 in C#. With
		// three modes, index 0 goes to (0+3-1)%3 = 2.
		gameModeIndex = (gameModeIndex + gameModes.Length - 1) % gameModes.Length;
	}
	#endregion

	//_____________________________________________________
	public void StartGame()
	{
		// The state is set first, so the setter resumes the mode and listeners see PLAYING before
		// the mode is initialized and started below.
		gameState = GameState.PLAYING;

		if (gameMode != null)
		{
			gameMode.InitIfNecessary();

			gameMode.StartGame();
		}
	}

	//_____________________________________________________
	public void PauseGame()
	{
		// Pause acts only from PLAYING, and resume only from PAUSE; calls in any other state are
		// ignored.
		if (gameState == GameState.PLAYING)
			gameState = GameState.PAUSE;
	}

	//_____________________________________________________
	public void ResumeGame()
	{
		if (gameState == GameState.PAUSE)
			gameState = GameState.PLAYING;
	}

	//_____________________________________________________
	public void BackToMenuAfterGameOver()
	{
		// Both returns to the menu go to WAITING, whose setter resets the current mode.
		gameState = GameState.WAITING;
	}

	//_____________________________________________________
	public void BackToMainMenu()
	{
		gameState = GameState.WAITING;
	}

	//_____________________________________________________
	public void GoToOptionsMenu()
	{
		gameState = GameState.OPTIONS;
	}

	//_____________________________________________________
	public void GoToHelpMenu()
	{
		gameState = GameState.HELP;
	}
}
