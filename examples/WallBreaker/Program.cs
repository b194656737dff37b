// The engine host's part for the wall breaker: starts the ad server stand-in, loads the scene, runs frames and plays
// the game as a player would (menu, Play, a finger turning the wall, pause, game over), printing what the game shows.
using System;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
	static WallBreakerScene scene;
	static string lastScore, lastBanner;
	static Brick_RespawnAfterTimeWithDifferentForm.BrickState[] brickStates = new Brick_RespawnAfterTimeWithDifferentForm.BrickState[0];
	static int bricksBroken;
	static WallBreaker_GlobalGameManager.GameState lastState = (WallBreaker_GlobalGameManager.GameState)(-1);

	public static int Main()
	{
		using var adServer = new AdServer.StandInServer(0);
		adServer.Start();
		Environment.SetEnvironmentVariable("http_proxy", adServer.Url.TrimEnd('/'));   // the game's fixed ad host goes to the stand-in
		Console.WriteLine("Ad server stand-in on " + adServer.Url);

		EngineHost.SetScreenSize(1024, 768);
		scene = WallBreakerScene.Build();
		WallBreaker_GlobalGameManager game = scene.gameManager;
		WallBreaker_GuiManager gui = scene.gui;

		Run(1.5f, realTime: true);   // the menu shows; the banner loads from the ad server
		PrintMenu();
		if (!gui.mainMenu_PlayButton.activeSelf)    // the last mode played is kept; this one is not in this version
			game.SetGameModeToNext();
		game.SetGameModeToNext();
		PrintMenu();
		game.SetGameModeToPrevious();
		PrintMenu();

		Console.WriteLine("Play");
		game.StartGame();
		Run(1.5f);
		Finger(2.5f, 60f);     // turn the wall anticlockwise
		Run(1f);
		Console.WriteLine("Escape");
		EngineHost.SetKey(KeyCode.Escape, true);
		Run(0.1f);
		EngineHost.SetKey(KeyCode.Escape, false);
		Run(0.5f);
		Console.WriteLine("Resume");
		game.ResumeGame();
		Finger(2f, -90f);      // and back, clockwise
		for (int i = 0; i < 40 && game.gameState == WallBreaker_GlobalGameManager.GameState.PLAYING; i++)
		{
			Run(2f);
			if (i % 3 == 0)
				Finger(0.5f, i % 2 == 0 ? 120f : -120f);
		}

		Console.WriteLine($"Game over labels: mode {gui.gameOver_GameModeLabel.text}, score {gui.gameOver_ScoreLabel.text}, time {gui.gameOver_TimeLabel.text}, best score {gui.gameOver_ScoreLabel_Best.text}, best time {gui.gameOver_TimeLabel_Best.text}");
		Run(1.5f, realTime: true);   // the banner is back
		game.BackToMenuAfterGameOver();
		Run(0.5f, realTime: true);
		PrintMenu();
		Console.WriteLine($"Bricks broken: {bricksBroken}. Best score of {game.gameMode.gameModeName}: {game.gameMode.bestLevelScore} (best time {game.gameMode.bestLevelTime:0.0} s). Ads served: {adServer.RequestsWithAction("PUB").Count}");
		Console.WriteLine("Escape (on the menu: the game quits)");
		EngineHost.SetKey(KeyCode.Escape, true);
		Run(0.1f);
		Console.WriteLine(EngineHost.quitRequested ? "Quit; best scores saved." : "Did not quit.");
		return EngineHost.Errors.Any() ? 1 : 0;
	}

	// Frames at 60 per second; paced at real time when something waits for the network (the banner), else as fast as they run.
	static void Run(float seconds, bool realTime = false)
	{
		for (int frame = 0; frame < (int)Math.Round(seconds * 60f); frame++)
		{
			EngineHost.RunFrame(1f / 60f);
			if (realTime)
				Thread.Sleep(16);
			Report();
		}
	}

	// A finger on the ring around the board, turning by the given angle (degrees) over the given time.
	static void Finger(float seconds, float degrees)
	{
		Vector2 centre = scene.gameCamera.WorldToScreenPoint(Vector3.zero);
		int frames = (int)Math.Round(seconds * 60f);
		for (int frame = 0; frame <= frames; frame++)
		{
			float angle = (-90f + degrees * frame / frames) * Mathf.Deg2Rad;
			var phase = frame == 0 ? TouchPhase.Began : frame == frames ? TouchPhase.Ended : TouchPhase.Moved;
			EngineHost.SetTouches(new Touch { fingerId = 1, phase = phase, position = centre + 220f * new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) });
			Run(1f / 60f);
		}
		EngineHost.SetTouches();
		Console.WriteLine($"[{Time.time,6:0.00}s] finger turned {degrees:+0;-0} degrees; wall at {scene.gameManager.gameMode.positionValueCurrent:0.00}");
	}

	// What changed this frame: game state and screens, score and time labels with the bricks broken, the banner.
	static void Report()
	{
		WallBreaker_GuiManager gui = scene.gui;
		WallBreaker_GlobalGameManager game = scene.gameManager;
		if (game.gameState != lastState)
		{
			lastState = game.gameState;
			string screens = string.Join(", ", new[] { gui.screen_MainMenu, gui.screen_Playing, gui.screen_Pause, gui.screen_GameOver }.Where(o => o.activeSelf).Select(o => o.name));
			Console.WriteLine($"[{Time.time,6:0.00}s] state {lastState}: screen {screens}, banner {(gui.bottomBannerAdvertising.activeSelf ? "on" : "off")}");
		}

		string broken = "";
		BricksManager_BricksPath path = game.gameMode.bricksManager.bricksPaths[0];
		if (brickStates.Length != path.bricksCount)
			brickStates = new Brick_RespawnAfterTimeWithDifferentForm.BrickState[path.bricksCount];
		for (int i = 0; i < path.bricksCount; i++)
		{
			var brick = (Brick_RespawnAfterTimeWithDifferentForm)path.GetBrick(i);
			if (brickStates[i] == Brick_RespawnAfterTimeWithDifferentForm.BrickState.NORMAL && brick.brickState == Brick_RespawnAfterTimeWithDifferentForm.BrickState.INACTIVE)
			{
				bricksBroken++;
				broken += $"  broke {brick.name} (comes back as {brick.currentBrickForm.name})";
			}
			brickStates[i] = brick.brickState;
		}
		if (gui.screen_Playing.activeSelf && (gui.playing_ScoreLabel.text != lastScore || broken != ""))
		{
			lastScore = gui.playing_ScoreLabel.text;
			Console.WriteLine($"[{Time.time,6:0.00}s] score {lastScore,4}  time {gui.playing_TimeLabel.text,5}  balls {UnityEngine.Object.FindObjectsOfType<Ball_Base>().Length}{broken}");
		}

		EngineHost.GuiRecord ad = EngineHost.Gui.FirstOrDefault(r => r.kind == "DrawTexture");
		string banner = ad == null ? null : $"{ad.texture.width}x{ad.texture.height} picture at {ad.rect}";
		if (banner != lastBanner)
		{
			lastBanner = banner;
			Console.WriteLine($"[{Time.time,6:0.00}s] banner {(banner ?? "hidden")}");
		}
	}

	static void PrintMenu()
	{
		WallBreaker_GuiManager gui = scene.gui;
		bool complete = gui.mainMenu_AvailableInCompleteVersion_Display.activeSelf;
		Console.WriteLine($"Menu: {gui.mainMenu_GameModeNumber.text} \"{gui.mainMenu_GameModeLabel.text}\" - " + (complete
			? "available in the complete version (store button " + (gui.mainMenu_AvailableInCompleteVersion_StoreButton_ANDROID.activeSelf ? "shown" : "hidden") + ")"
			: $"Play {(gui.mainMenu_PlayButton.activeSelf ? "shown" : "hidden")}, best score {gui.mainMenu_ScoreLabel_Best.text}, best time {gui.mainMenu_TimeLabel_Best.text}"));
	}
}
