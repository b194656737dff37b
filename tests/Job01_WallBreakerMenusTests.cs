/*
 * Drives the wall breaker's game manager from the main menu through play, pause, resume, game over
 * and back, and through mode switching and quit input, on a freshly built scene with no network
 * reachability. Each test starts after one frame has run on that scene. It calls the manager or
 * GUI directly, or sets keys and app pause through EngineHost, then advances time with RunFrame or
 * RunSeconds before checking. AssertScreen is the common check that ties the shown screen to the
 * banner and to which of the two cameras is active.
 */
using UnityEngine;
using Xunit;
using State = WallBreaker_GlobalGameManager.GameState;

// Job 1: the wall breaker's menus and game states, on the example's scene (examples/WallBreaker/WallBreakerScene.cs).
public class Job01_WallBreakerMenusTests : EngineTest
{
	readonly WallBreakerScene scene;
	readonly WallBreaker_GlobalGameManager game;
	readonly WallBreaker_GuiManager gui;

	/// <summary>
	/// The base constructor has already reset the engine, so Build starts from an empty scene. The
	/// one frame run here comes before any test body, so a test's first assertions see the state
	/// after that frame.
	/// </summary>
	public Job01_WallBreakerMenusTests()
	{
		EngineHost.internetReachability = NetworkReachability.NotReachable;   // no ad server here: the banner asks for nothing
		scene = WallBreakerScene.Build();
		game = scene.gameManager;
		gui = scene.gui;
		EngineHost.RunFrame();
	}

	/// <summary>
	/// Exactly one of the six screens may be active, and it must be the one passed in. The game
	/// camera is on only for the playing, pause and game over screens, and the cool camera is on in
	/// every other case. For example, AssertScreen(screen_Pause, false) expects only the pause
	/// screen, no banner, the game camera on and the cool camera off.
	/// </summary>
	void AssertScreen(GameObject shown, bool banner)
	{
		foreach (GameObject screen in new[] { gui.screen_MainMenu, gui.screen_OptionsMenu, gui.screen_HelpMenu, gui.screen_Playing, gui.screen_Pause, gui.screen_GameOver })
			Assert.Equal(screen == shown, screen.activeSelf);
		Assert.Equal(banner, gui.bottomBannerAdvertising.activeSelf);
		bool inGame = shown == gui.screen_Playing || shown == gui.screen_Pause || shown == gui.screen_GameOver;
		Assert.Equal(inGame, scene.gameCamera.gameObject.activeSelf);
		Assert.Equal(!inGame, scene.coolCamera.gameObject.activeSelf);
	}

	[Fact]
	public void MenuPlayPauseResumeGameOverAndBackToMenu()
	{
		Assert.Equal(State.WAITING, game.gameState);
		AssertScreen(gui.screen_MainMenu, banner: true);
		Assert.Equal("Classic", gui.mainMenu_GameModeLabel.text);
		Assert.Equal("Mode 1", gui.mainMenu_GameModeNumber.text);
		Assert.True(gui.mainMenu_PlayButton.activeSelf);
		Assert.True(gui.mainMenu_DifficultyDisplay_EASY.activeSelf);
		Assert.False(gui.mainMenu_DifficultyDisplay_HARD.activeSelf);
		Assert.Equal("0", gui.mainMenu_ScoreLabel_Best.text);
		Assert.Equal("0.0", gui.mainMenu_TimeLabel_Best.text);

		game.StartGame();
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(State.PLAYING, game.gameState);
		AssertScreen(gui.screen_Playing, banner: false);
		Assert.Equal("0", gui.playing_ScoreLabel.text);
		Assert.Equal("0.5", gui.playing_TimeLabel.text);

		// Paused time is not counted. After 0.5 s of play and 1 s paused the label still reads
		// 0.5, and 1 s after resuming it reads 1.5.
		game.PauseGame();
		EngineHost.RunSeconds(1f);
		Assert.Equal(State.PAUSE, game.gameState);
		AssertScreen(gui.screen_Pause, banner: false);
		Assert.Equal("0.5", gui.playing_TimeLabel.text);

		game.ResumeGame();
		EngineHost.RunSeconds(1f);
		Assert.Equal(State.PLAYING, game.gameState);
		AssertScreen(gui.screen_Playing, banner: false);
		Assert.Equal("1.5", gui.playing_TimeLabel.text);

		game.gameMode.DestroyAllBalls();   // the ball is lost
		EngineHost.RunSeconds(1.1f);
		Assert.Equal(State.GAME_OVER, game.gameState);
		AssertScreen(gui.screen_GameOver, banner: true);
		Assert.Equal("Classic", gui.gameOver_GameModeLabel.text);
		Assert.Equal(gui.playing_ScoreLabel.text, gui.gameOver_ScoreLabel.text);
		Assert.Equal(gui.playing_TimeLabel.text, gui.gameOver_TimeLabel.text);
		// The best values start at 0 and 0.0, so this first finished run becomes the best, and the
		// best labels show this run's score and time.
		Assert.Equal(gui.gameOver_ScoreLabel.text, gui.gameOver_ScoreLabel_Best.text);
		Assert.Equal(gui.gameOver_TimeLabel.text, gui.gameOver_TimeLabel_Best.text);

		game.BackToMenuAfterGameOver();
		EngineHost.RunFrame();
		Assert.Equal(State.WAITING, game.gameState);
		AssertScreen(gui.screen_MainMenu, banner: true);
		// Going back to the menu carries the new best time and score over to the main menu labels.
		Assert.Equal(gui.gameOver_TimeLabel.text, gui.mainMenu_TimeLabel_Best.text);
		Assert.Equal(gui.gameOver_ScoreLabel.text, gui.mainMenu_ScoreLabel_Best.text);
		AssertNoErrors();
	}

	/// <summary>
	/// Mode 2 is unavailable without the complete version: the play button and mode infos are
	/// hidden, and the Android store button is shown but not the iOS one. Opening the store opens a
	/// URL only once the internet is reachable.
	/// </summary>
	[Fact]
	public void NextAndPreviousModes_CompleteVersionOnlyModeShowsTheStoreButton()
	{
		game.SetGameModeToNext();
		Assert.Same(scene.modes[1], game.gameMode);
		Assert.True(scene.modes[1].gameObject.activeSelf);
		Assert.False(scene.modes[0].gameObject.activeSelf);
		Assert.Equal("Expert", gui.mainMenu_GameModeLabel.text);
		Assert.Equal("Mode 2", gui.mainMenu_GameModeNumber.text);
		Assert.False(gui.mainMenu_PlayButton.activeSelf);
		Assert.False(gui.mainMenu_ModeInfosDisplay.activeSelf);
		Assert.True(gui.mainMenu_AvailableInCompleteVersion_Display.activeSelf);
		Assert.True(gui.mainMenu_AvailableInCompleteVersion_StoreButton_ANDROID.activeSelf);
		Assert.False(gui.mainMenu_AvailableInCompleteVersion_StoreButton_IOS.activeSelf);
		gui.OpenStoreForCompleteVersion();
		Assert.Null(EngineHost.lastOpenedURL);   // no internet, no store
		EngineHost.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
		gui.OpenStoreForCompleteVersion();
		Assert.Contains("play.google.com", EngineHost.lastOpenedURL);

		game.SetGameModeToNext();   // wraps round
		Assert.Equal("Classic", gui.mainMenu_GameModeLabel.text);
		Assert.True(gui.mainMenu_PlayButton.activeSelf);
		Assert.False(gui.mainMenu_AvailableInCompleteVersion_Display.activeSelf);
		game.SetGameModeToPrevious();
		Assert.Equal("Expert", gui.mainMenu_GameModeLabel.text);
		// The index stored is the last mode chosen. With two modes it goes 0, then 1, then 0
		// (wrap), then 1 on Previous.
		Assert.Equal(1, PlayerPrefs.GetInt(WallBreaker_GlobalGameManager.playerPrefsGamemodeIndexLastUsedCode));

		// With the complete version on, Previous then Next lands on mode 2 again. The menu now
		// shows it as playable, with the HARD display instead of EASY.
		gui.completeVersion = true;
		game.SetGameModeToPrevious();
		game.SetGameModeToNext();
		Assert.True(gui.mainMenu_PlayButton.activeSelf);
		Assert.True(gui.mainMenu_DifficultyDisplay_HARD.activeSelf);
		Assert.False(gui.mainMenu_DifficultyDisplay_EASY.activeSelf);
		Assert.False(gui.mainMenu_AvailableInCompleteVersion_Display.activeSelf);

		game.StartGame();   // no mode change out of the menu
		game.SetGameModeToPrevious();
		Assert.Same(scene.modes[1], game.gameMode);
		Assert.Equal(State.PLAYING, game.gameState);
	}

	[Fact]
	public void EscapeOrMenuKeyOrLeavingTheAppPauses_EscapeOnTheMenuQuits()
	{
		game.StartGame();
		EngineHost.RunFrame();
		EngineHost.SetKey(KeyCode.Escape, true);
		EngineHost.RunFrame();
		Assert.Equal(State.PAUSE, game.gameState);
		AssertScreen(gui.screen_Pause, banner: false);
		EngineHost.RunFrame();   // still held: stays paused
		Assert.Equal(State.PAUSE, game.gameState);
		// Escape is released before the Menu key is tried, so the next pause can only come from
		// the Menu key.
		EngineHost.SetKey(KeyCode.Escape, false);

		game.ResumeGame();
		EngineHost.SetKey(KeyCode.Menu, true);
		EngineHost.RunFrame();
		Assert.Equal(State.PAUSE, game.gameState);
		EngineHost.SetKey(KeyCode.Menu, false);

		game.ResumeGame();
		// The state is checked straight after the call with no frame run, so leaving the app
		// pauses at once.
		EngineHost.SendApplicationPause(true);
		Assert.Equal(State.PAUSE, game.gameState);

		game.BackToMainMenu();
		Assert.Equal(State.WAITING, game.gameState);
		Object.DestroyImmediate(scene.bottomBanner.gameObject);   // Ad keeps a static "shutting down" flag on quit; keep it out
		EngineHost.SetKey(KeyCode.Escape, true);
		EngineHost.RunFrame();
		Assert.True(EngineHost.quitRequested);
	}
}
