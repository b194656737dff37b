/*
 * Drives the GUI screens from the events of WallBreaker_GlobalGameManager. Each state change hides
 * all six screens, shows the one for the new state, toggles the bottom banner and fills that
 * screen's labels from the selected game mode. Mode changes refresh the main menu, which shows
 * either the mode's difficulty, best score and best time, or, for a mode locked to the complete
 * version, a notice with a store button. Score and time events update the playing labels. Init has
 * to be called with the manager, because it stores the reference that the label-filling methods
 * read.
 */
using UnityEngine;

public class WallBreaker_GuiManager : MonoBehaviour_CustomBase
{
	/// <summary>
	/// Set by Init; the methods that read game-mode values depend on it.
	/// </summary>
	protected WallBreaker_GlobalGameManager gameManagerReference = null;

	#region Variables
	[Header("Screens")]
	public GameObject screen_MainMenu = null;
	public GameObject screen_OptionsMenu = null;
	public GameObject screen_HelpMenu = null;
	public GameObject screen_Playing = null;
	public GameObject screen_Pause = null;
	public GameObject screen_GameOver = null;
	public GameObject bottomBannerAdvertising = null;

	[Header("Main Screen")]
	public bool completeVersion = false;
	public UILabel mainMenu_GameModeLabel = null;
	public UILabel mainMenu_GameModeNumber = null;
	public GameObject mainMenu_PlayButton = null;
	public GameObject mainMenu_ModeInfosDisplay = null;
	public UILabel mainMenu_ScoreLabel_Best = null;
	public UILabel mainMenu_TimeLabel_Best = null;
	public GameObject mainMenu_DifficultyDisplay_EASY = null;
	public GameObject mainMenu_DifficultyDisplay_MEDIUM = null;
	public GameObject mainMenu_DifficultyDisplay_HARD = null;
	public GameObject mainMenu_AvailableInCompleteVersion_Display = null;
	public GameObject mainMenu_AvailableInCompleteVersion_StoreButton_IOS = null;
	public GameObject mainMenu_AvailableInCompleteVersion_StoreButton_ANDROID = null;

	[Header("Playing Screen")]
	public UILabel playing_ScoreLabel = null;
	public UILabel playing_TimeLabel = null;

	[Header("GameOver Screen")]
	public UILabel gameOver_GameModeLabel = null;
	public UILabel gameOver_ScoreLabel = null;
	public UILabel gameOver_TimeLabel = null;
	public UILabel gameOver_ScoreLabel_Best = null;
	public UILabel gameOver_TimeLabel_Best = null;
	#endregion

	//_____________________________________________________
	public void Init(WallBreaker_GlobalGameManager gameManager)
	{
		// A null manager only logs an error and leaves the GUI unbound.
		if (gameManager != null)
		{
			gameManagerReference = gameManager;
			// Applies the current state once before subscribing, so the right screen shows even if
			// no state change follows.
			OnGameStateChange(gameManagerReference.gameState);
			gameManager.onGameStateChange += OnGameStateChange;
			gameManager.onGameModeChange += OnGameModeChange;
			gameManager.onScoreChange += OnScoreChange;
			gameManager.onTimeChange += OnTimeChange;
		}
		else
			Debug.LogError("The GameManager is null.");
	}

	#region Screens
	//_____________________________________________________
	protected void OnGameStateChange(WallBreaker_GlobalGameManager.GameState newGameState)
	{
		// Stays false for any state not handled below, which leaves every screen and the banner
		// hidden.
		bool adBannerViewShouldBeVisible = false;

		// Everything is hidden first, so at most one screen is visible after the switch.
		if (screen_MainMenu != null)
			screen_MainMenu.SetActive(false);

		if (screen_OptionsMenu != null)
			screen_OptionsMenu.SetActive(false);

		if (screen_HelpMenu != null)
			screen_HelpMenu.SetActive(false);

		if (screen_Playing != null)
			screen_Playing.SetActive(false);

		if (screen_Pause != null)
			screen_Pause.SetActive(false);

		if (screen_GameOver != null)
			screen_GameOver.SetActive(false);

		switch (newGameState)
		{
			case WallBreaker_GlobalGameManager.GameState.WAITING:
				{
					// The banner is shown in WAITING, OPTIONS, HELP and GAME_OVER, and hidden
					// while playing or paused.
					adBannerViewShouldBeVisible = true;

					// The main menu labels are refilled each time WAITING is entered, not only
					// when the mode changes.
					PrepareMainMenuScreen();

					if (screen_MainMenu != null)
						screen_MainMenu.SetActive(true);
				}
				break;

			case WallBreaker_GlobalGameManager.GameState.OPTIONS:
				{
					adBannerViewShouldBeVisible = true;

					if (screen_OptionsMenu != null)
						screen_OptionsMenu.SetActive(true);
				}
				break;
			case WallBreaker_GlobalGameManager.GameState.HELP:
				{
					adBannerViewShouldBeVisible = true;

					if (screen_HelpMenu != null)
						screen_HelpMenu.SetActive(true);
				}
				break;

			case WallBreaker_GlobalGameManager.GameState.PLAYING:
				{
					adBannerViewShouldBeVisible = false;

					PreparePlayingScreen();

					if (screen_Playing != null)
						screen_Playing.SetActive(true);
				}
				break;

			case WallBreaker_GlobalGameManager.GameState.PAUSE:
				{
					adBannerViewShouldBeVisible = false;

					if (screen_Pause != null)
						screen_Pause.SetActive(true);
				}
				break;

			case WallBreaker_GlobalGameManager.GameState.GAME_OVER:
				{
					adBannerViewShouldBeVisible = true;

					PrepareGameOverScreen();

					if (screen_GameOver != null)
						screen_GameOver.SetActive(true);
				}
				break;
		}

		if (bottomBannerAdvertising != null)
			bottomBannerAdvertising.SetActive(adBannerViewShouldBeVisible);
	}

	#region MainScreen
	//_____________________________________________________
	protected void PrepareMainMenuScreen()
	{
		// Reuses OnGameModeChange, so entering the main menu and switching modes fill the same
		// labels.
		if (gameManagerReference != null && gameManagerReference.gameMode != null)
		{
			OnGameModeChange(gameManagerReference.gameMode, gameManagerReference.gameModeIndex);
		}
	}

	//_____________________________________________________
	protected void OnGameModeChange(WallBreaker_GameModeManager newGameMode, int newGameModeIndex)
	{
		if (newGameMode != null)
		{
			if (mainMenu_GameModeLabel != null)
				mainMenu_GameModeLabel.text = newGameMode.gameModeName;

			if (mainMenu_GameModeNumber != null)
				mainMenu_GameModeNumber.text = Localization.Get("MAINMENU_MODE_AND_NUMBER").Replace("NUMBER", (newGameModeIndex + 1).ToString("0"));

			// The mode is playable when it is not restricted or when this is the complete version;
			// otherwise the locked branch below runs.
			if (!newGameMode.availableOnlyInCompleteVersion || completeVersion)
			{
				if (mainMenu_PlayButton != null)
					mainMenu_PlayButton.SetActive(true);

				if (mainMenu_ModeInfosDisplay != null)
					mainMenu_ModeInfosDisplay.SetActive(true);

				if (mainMenu_AvailableInCompleteVersion_Display != null)
					mainMenu_AvailableInCompleteVersion_Display.SetActive(false);

				// All three difficulty markers are hidden before one is shown, so the marker of a
				// previous mode does not remain.
				if (mainMenu_DifficultyDisplay_EASY != null)
					mainMenu_DifficultyDisplay_EASY.SetActive(false);
				if (mainMenu_DifficultyDisplay_MEDIUM != null)
					mainMenu_DifficultyDisplay_MEDIUM.SetActive(false);
				if (mainMenu_DifficultyDisplay_HARD != null)
					mainMenu_DifficultyDisplay_HARD.SetActive(false);

				switch (newGameMode.difficulty)
				{
					case WallBreaker_GameModeManager.Difficulty.EASY:
						{
							if (mainMenu_DifficultyDisplay_EASY != null)
								mainMenu_DifficultyDisplay_EASY.SetActive(true);
						}
						break;
					case WallBreaker_GameModeManager.Difficulty.MEDIUM:
						{
							if (mainMenu_DifficultyDisplay_MEDIUM != null)
								mainMenu_DifficultyDisplay_MEDIUM.SetActive(true);
						}
						break;
					case WallBreaker_GameModeManager.Difficulty.HARD:
						{
							if (mainMenu_DifficultyDisplay_HARD != null)
								mainMenu_DifficultyDisplay_HARD.SetActive(true);
						}
						break;
					// Any other difficulty value falls back to the MEDIUM marker.
					default:
						{
							if (mainMenu_DifficultyDisplay_MEDIUM != null)
								mainMenu_DifficultyDisplay_MEDIUM.SetActive(true);
						}
						break;
				}

				if (mainMenu_ScoreLabel_Best != null)
					mainMenu_ScoreLabel_Best.text = newGameMode.bestLevelScore.ToString("#0");

				if (mainMenu_TimeLabel_Best != null)
					mainMenu_TimeLabel_Best.text = newGameMode.bestLevelTime.ToString("#0.0");
			}
			else
			{
				if (mainMenu_PlayButton != null)
					mainMenu_PlayButton.SetActive(false);
				
				if (mainMenu_ModeInfosDisplay != null)
					mainMenu_ModeInfosDisplay.SetActive(false);
				
				if (mainMenu_AvailableInCompleteVersion_Display != null)
					mainMenu_AvailableInCompleteVersion_Display.SetActive(true);

				// The IOS store button is hidden and the ANDROID one is shown, whatever platform
				// runs the game.
				if (mainMenu_AvailableInCompleteVersion_StoreButton_IOS != null)
					mainMenu_AvailableInCompleteVersion_StoreButton_IOS.SetActive(false);
				if (mainMenu_AvailableInCompleteVersion_StoreButton_ANDROID != null)
					mainMenu_AvailableInCompleteVersion_StoreButton_ANDROID.SetActive(true);
			}
		}
	}

	//_____________________________________________________
	public void OpenStoreForCompleteVersion()
	{
		// Does nothing when no network is reachable; otherwise it opens the fixed store page for
		// the complete version through Application.OpenURL.
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			string urlFromDevice = string.Empty;

			urlFromDevice = "https://play.google.com/store/apps/details?id=com.example.fullversion";

			if (!string.IsNullOrEmpty(urlFromDevice))
			{
				Application.OpenURL(urlFromDevice);
			}
		}
	}
	#endregion

	#region PlayingScreen
	//_____________________________________________________
	protected void PreparePlayingScreen()
	{
		// Relies on Init, which stores gameManagerReference before its first call to
		// OnGameStateChange.
		if (playing_ScoreLabel != null)
			playing_ScoreLabel.text = gameManagerReference.gameMode.levelCurrentScore.ToString("#0");

		if (playing_TimeLabel != null)
			playing_TimeLabel.text = gameManagerReference.gameMode.levelCurrentTime.ToString("#0.0");
	}

	//_____________________________________________________
	protected void OnScoreChange(int newScore)
	{
		// Called through the manager for every score change of the active mode; the label keeps
		// its value until the next event.
		if (playing_ScoreLabel != null)
			playing_ScoreLabel.text = newScore.ToString("#0");
	}

	//_____________________________________________________
	protected void OnTimeChange(float newTime)
	{
		// The time shows one decimal, so 3.96 is displayed as 4.0.
		if (playing_TimeLabel != null)
			playing_TimeLabel.text = newTime.ToString("#0.0");
	}
	#endregion

	#region GameOverScreen
	//_____________________________________________________
	protected void PrepareGameOverScreen()
	{
		// Shows the mode name with its current score and time next to its best values, all read
		// when GAME_OVER is entered.
		if (gameManagerReference != null && gameManagerReference.gameMode != null)
		{
			if (gameOver_GameModeLabel != null)
				gameOver_GameModeLabel.text = gameManagerReference.gameMode.gameModeName;

			if (gameOver_ScoreLabel != null)
				gameOver_ScoreLabel.text = gameManagerReference.gameMode.levelCurrentScore.ToString("#0");

			if (gameOver_TimeLabel != null)
				gameOver_TimeLabel.text = gameManagerReference.gameMode.levelCurrentTime.ToString("#0.0");

			if (gameOver_ScoreLabel_Best != null)
				gameOver_ScoreLabel_Best.text = gameManagerReference.gameMode.bestLevelScore.ToString("#0");

			if (gameOver_TimeLabel_Best != null)
				gameOver_TimeLabel_Best.text = gameManagerReference.gameMode.bestLevelTime.ToString("#0.0");
		}
	}
	#endregion
	#endregion
}
