using System;
using System.Linq;
using UnityEngine;
using Xunit;
using State = WallBreaker_GlobalGameManager.GameState;

// Job 2: the wall breaker's gameplay (balls, bricks on a circular path, the touch ring), on the example's scene.
public class Job02_WallBreakerGameplayTests : EngineTest
{
	readonly WallBreakerScene scene;
	readonly WallBreaker_GlobalGameManager game;
	readonly WallBreaker_GameModeManager mode;
	readonly BricksManager_BricksPath wall;

	public Job02_WallBreakerGameplayTests()
	{
		EngineHost.internetReachability = NetworkReachability.NotReachable;
		scene = WallBreakerScene.Build();
		game = scene.gameManager;
		mode = scene.modes[0];
		EngineHost.RunFrame();
		wall = mode.bricksManager.bricksPaths[0];
	}

	static Ball_Base[] Balls() => UnityEngine.Object.FindObjectsOfType<Ball_Base>();

	static void RunUntil(Func<bool> done, float maxSeconds)
	{
		// At most maxSeconds of 60-frame seconds, stopping as soon as done holds; the assert after
		// it fails the test on timeout.
		for (int i = 0; i < maxSeconds * 60f && !done(); i++)
			EngineHost.RunFrame();
		Assert.True(done());
	}

	// A finger on the touch ring, 220 px from the centre of the screen, turning by the given angle.
	void Finger(float degrees, float seconds, float radiusPixels = 220f)
	{
		Vector2 centre = scene.gameCamera.WorldToScreenPoint(Vector3.zero);
		// With seconds 1 this is 60 steps and 61 touches: Began on the first, Ended on the last,
		// Moved between, all with the same finger.
		int frames = (int)(seconds * 60f);
		for (int f = 0; f <= frames; f++)
		{
			float a = degrees * f / frames * Mathf.Deg2Rad;
			var phase = f == 0 ? TouchPhase.Began : f == frames ? TouchPhase.Ended : TouchPhase.Moved;
			EngineHost.SetTouches(new Touch { fingerId = 1, phase = phase, position = centre + radiusPixels * new Vector2(Mathf.Cos(a), Mathf.Sin(a)) });
			EngineHost.RunFrame();
		}
		// No touches: the finger is lifted.
		EngineHost.SetTouches();
	}

	/// <summary>
	/// The brick's angle in the xz plane, 0 to 360 degrees, from +x toward +z.
	/// </summary>
	static float AngleOf(Brick_Base brick) => Mathf.Repeat(Mathf.Atan2(brick.transform.position.z, brick.transform.position.x) * Mathf.Rad2Deg, 360f);

	[Fact]
	public void BallBreaksBricksOnTheTurningWall_GameOverWhenNoBallIsLeft_BestKept()
	{
		game.StartGame();
		EngineHost.RunFrame();
		Assert.Equal(19, wall.bricksCount);   // one brick a unit of the circle's length (2 pi 3)
		for (int i = 0; i < wall.bricksCount; i++)
		{
			Brick_Base brick = wall.GetBrick(i);
			Assert.Equal(WallBreakerScene.WallRadius, brick.transform.position.magnitude, 3);
			// Bricks are evenly spread, 360 / 19 ≈ 18.95 degrees apart, brick 0 on +x.
			Assert.Equal(i * 360f / 19f, AngleOf(brick), 2);
			Assert.True(Vector3.Dot(brick.transform.forward, -brick.transform.position.normalized) > 0.999f);   // facing the centre
		}

		EngineHost.RunSeconds(1.1f);   // the ball comes after its spawn delay, at the centre, going down the screen
		Ball_Base ball = Assert.Single(Balls());
		Vector3 from = ball.transform.position;
		EngineHost.RunSeconds(0.5f);
		// 1.5 units down z in 0.5 s: the ball goes 3 units a second.
		Assert.Equal(-1.5f, ball.transform.position.z - from.z, 1);

		// Brick 14 sits at 14 · 18.95 ≈ 265 degrees, the one nearest -z, where the first ball
		// goes.
		var bottom = (Brick_RespawnAfterTimeWithDifferentForm)wall.GetBrick(14);
		RunUntil(() => !bottom.CanCollideWithBall(), 1f);
		Assert.True(ball.velocityDirection.z > 0.9f);   // bounced back up
		Assert.Equal(1, mode.levelCurrentScore);
		Assert.Equal("1", scene.gui.playing_ScoreLabel.text);

		float before = AngleOf(wall.GetBrick(0));
		Finger(60f, 1f);
		Assert.InRange(Mathf.DeltaAngle(before, AngleOf(wall.GetBrick(0))), 50f, 60f);   // the wall follows the finger (the lerp a little behind)

		// A loose cap: the game goes on until every ball is lost.
		RunUntil(() => game.gameState == State.GAME_OVER, 120f);
		Assert.Empty(Balls());
		Assert.True(mode.levelCurrentScore > 1);
		Assert.Equal(mode.levelCurrentScore.ToString(), scene.gui.gameOver_ScoreLabel.text);
		Assert.Equal(mode.levelCurrentScore, mode.bestLevelScore);
		Assert.Equal(mode.levelCurrentTime, mode.bestLevelTime);
		float bestTime = mode.bestLevelTime;

		game.BackToMenuAfterGameOver();
		game.StartGame();
		EngineHost.RunSeconds(1.1f);
		// A second game with no score must leave the first game's bests as they were.
		mode.DestroyAllBalls();
		RunUntil(() => game.gameState == State.GAME_OVER, 2f);
		Assert.Equal(0, mode.levelCurrentScore);
		Assert.Equal(scene.gui.gameOver_ScoreLabel_Best.text, ((int)mode.bestLevelScore).ToString());
		Assert.True(mode.bestLevelScore > 1);
		Assert.Equal(bestTime, mode.bestLevelTime);
		AssertNoErrors();
	}

	[Fact]
	public void AHitScoresTimesTheBallsInPlay_BallsBounceOffEachOther()
	{
		game.StartGame();
		// Just past the first ball's spawn delay.
		EngineHost.RunSeconds(1.05f);
		var spawner = (IBallAndBrickGameManager)mode;
		spawner.SpawnNewBallAtPosition(new Vector3(1.2f, 0f, 1.5f));   // a second ball, further from the wall
		RunUntil(() => mode.levelCurrentScore > 0, 1f);
		Assert.Equal(2, mode.levelCurrentScore);   // the plain brick's 1, times 2 balls

		mode.DestroyAllBalls();
		EngineHost.RunFrame();
		spawner.SpawnNewBallAtPosition(new Vector3(0.5f, 0f, 0.5f));
		spawner.SpawnNewBallAtPosition(new Vector3(0.5f, 0f, -0.5f));
		// Two balls one unit apart on z, the lower one sent straight at the upper.
		Ball_Base upper = Balls().Single(b => b.transform.position.z > 0f), lower = Balls().Single(b => b.transform.position.z < 0f);
		lower.velocityDirection = Vector3.forward;   // head on
		EngineHost.RunSeconds(0.2f);
		// After 0.2 s each has turned back the way it came.
		Assert.True(upper.velocityDirection.z > 0.99f);
		Assert.True(lower.velocityDirection.z < -0.99f);
	}

	[Fact]
	public void ABallOffScreenIsDestroyed_GameOverOnlyAfterItsDelay()
	{
		game.StartGame();
		EngineHost.RunSeconds(0.9f);
		Assert.Equal(State.PLAYING, game.gameState);   // no ball yet, but one is coming
		EngineHost.RunSeconds(0.2f);
		Ball_Base inPlay = Assert.Single(Balls());

		((IBallAndBrickGameManager)mode).SpawnNewBallAtPosition(new Vector3(8f, 0f, 0f));   // outside the game camera's view
		Assert.Equal(2, Balls().Length);
		// One frame is enough for the off-screen ball to go; the ball in play is kept.
		EngineHost.RunFrame();
		Assert.Same(inPlay, Assert.Single(Balls()));

		mode.DestroyBall(inPlay);
		// Game over comes between 0.9 and 1.1 s after the last ball is destroyed, not at once.
		EngineHost.RunSeconds(0.9f);
		Assert.Equal(State.PLAYING, game.gameState);
		EngineHost.RunSeconds(0.2f);
		Assert.Equal(State.GAME_OVER, game.gameState);
	}

	[Fact]
	public void TheTouchRingTurnsTheWall_WithInertia_NotFromItsCentre_ByItselfOnTheMenu()
	{
		float onMenu = mode.positionValueCurrent;
		EngineHost.RunSeconds(2f);
		// On the menu the wall turns by itself at waitingInertialSpeed path units a second.
		Assert.Equal(onMenu + 2f * mode.waitingInertialSpeed, mode.positionValueCurrent, 2);

		game.StartGame();
		EngineHost.RunFrame();
		Finger(90f, 1f);
		float released = mode.positionValueCurrent;
		// positionValueCurrent is in path units: 90 degrees of a radius 3 circle is 3 · π / 2 ≈
		// 4.71.
		Assert.InRange(released, 0.8f * 1.5f * Mathf.PI, 1.5f * Mathf.PI);   // a quarter turn of a radius 3 wall, the lerp a little behind
		EngineHost.RunSeconds(0.5f);
		float turned = mode.positionValueCurrent - released;
		Assert.True(turned > 0.5f);   // keeps turning
		EngineHost.RunSeconds(2.5f);
		float then = mode.positionValueCurrent;
		EngineHost.RunSeconds(0.5f);
		Assert.InRange(mode.positionValueCurrent - then, 0f, turned / 4f);   // and slows down

		float still = mode.positionValueCurrent;
		Finger(90f, 1f, radiusPixels: 20f);   // inside the inner radius: only what is left of the inertia
		Assert.InRange(mode.positionValueCurrent - still, 0f, 0.3f);
	}
}
