using System;
using System.Linq;
using UnityEngine;
using Xunit;
using BrickState = Brick_RespawnAfterTimeWithDifferentForm.BrickState;

// Job 3: bricks that break, respawn after their time with their next form, and the forms' effects, on the example's scene.
public class Job03_BrickFormsTests : EngineTest
{
	readonly WallBreakerScene scene;
	readonly WallBreaker_GameModeManager mode;
	readonly BricksManager_BricksPath wall;

	public Job03_BrickFormsTests()
	{
		EngineHost.internetReachability = NetworkReachability.NotReachable;
		scene = WallBreakerScene.Build();
		mode = scene.modes[0];
		EngineHost.RunFrame();
		wall = mode.bricksManager.bricksPaths[0];
	}

	// Bricks of the "Classic" wall: 14 plain (at the bottom), 5 speed, 9 ball spawner, 18 respawn all.
	Brick_RespawnAfterTimeWithDifferentForm Brick(int index) => (Brick_RespawnAfterTimeWithDifferentForm)wall.GetBrick(index);

	static Ball_Base[] Balls() => UnityEngine.Object.FindObjectsOfType<Ball_Base>();

	static void RunUntil(Func<bool> done, float maxSeconds)
	{
		for (int i = 0; i < maxSeconds * 60f && !done(); i++)
			EngineHost.RunFrame();
		Assert.True(done());
	}

	// Every ball taken away, then a ball thrown at the brick from one unit in front of it; returns once it has bounced.
	Ball_Base Throw(Brick_Base brick)
	{
		// No other ball may hit the brick first or trip the Assert.Single below.
		mode.DestroyAllBalls();
		EngineHost.RunFrame();
		Vector3 front = brick.transform.forward;
		((IBallAndBrickGameManager)mode).SpawnNewBallAtPosition(brick.transform.position + front);
		Ball_Base ball = Assert.Single(Balls());
		ball.velocityDirection = -front;
		// The ball starts one unit along the brick's forward, which faces the centre, and is aimed
		// back at it; it has bounced once its velocity points away again.
		RunUntil(() => Vector3.Dot(ball.velocityDirection, front) > 0f, 1f);
		return ball;
	}

	void AssertShownForm<T>(Brick_RespawnAfterTimeWithDifferentForm brick) where T : Brick_Form
	{
		// Only the current form's object is active.
		Assert.Equal(BrickState.NORMAL, brick.brickState);
		Assert.IsType<T>(brick.currentBrickForm);
		foreach (Brick_Form form in brick.brickForms)
			Assert.Equal(form == brick.currentBrickForm, form.gameObject.activeSelf);
	}

	[Fact]
	public void AHitBreaksTheBrick_ItRespawnsAfterItsTimeWithItsNextForm_TheFormsActOnTheGame()
	{
		mode.timeBeforeGameIsOver = 10f;   // time enough for the waits between throws without a ball
		scene.gameManager.StartGame();
		var plain = Brick(14);
		AssertShownForm<Brick_Form>(plain);
		RunUntil(() => plain.brickState == BrickState.INACTIVE, 3f);   // the first ball, straight down
		Assert.Equal(1, mode.levelCurrentScore);
		Assert.All(plain.brickForms, form => Assert.False(form.gameObject.activeSelf));
		Assert.False(plain.CanCollideWithBall());

		var respawnAll = Brick(18);
		AssertShownForm<Brick_Form_RespawnAllBricks>(respawnAll);
		Throw(respawnAll);
		// The respawn-all form scores 5.
		Assert.Equal(1 + 5, mode.levelCurrentScore);
		AssertShownForm<Brick_Form>(plain);   // back at once
		Assert.Equal(BrickState.INACTIVE, respawnAll.brickState);   // the one hit is broken all the same

		var spawner = Brick(9);
		AssertShownForm<Brick_Form_BallSpawn>(spawner);
		Ball_Base thrown = Throw(spawner);
		float brokenAt = Time.time;
		// The ball spawn form scores 2.
		Assert.Equal(1 + 5 + 2, mode.levelCurrentScore);
		mode.DestroyBall(thrown);
		EngineHost.RunSeconds(1.1f);
		Assert.True(Assert.Single(Balls()).transform.position.magnitude < 0.5f);   // a new ball, from the centre

		mode.DestroyAllBalls();
		RunUntil(() => spawner.brickState == BrickState.NORMAL, 5f);
		Assert.Equal(4f, Time.time - brokenAt, 1);   // the ball spawn form's respawn time
		AssertShownForm<Brick_Form_BallSpeedModifier>(spawner);

		Ball_Base fast = Throw(spawner);
		// Hit by the speed form the ball gains a quarter of its 3, giving 3.75, while its target
		// stays 3.
		Assert.Equal(3f + 0.25f * 3f, fast.speed, 2);
		Assert.Equal(3f, fast.targetSpeed);
		EngineHost.RunSeconds(1f);
		Assert.InRange(fast.speed, 3.01f, 3.6f);   // going back to its speed
		AssertNoErrors();
	}

	[Fact]
	public void TheRespawnAllFormTurnsPlainWhenNotHitInTime()
	{
		var respawnAll = Brick(18);
		EngineHost.RunSeconds(5.9f);   // on the menu, the bricks live too
		AssertShownForm<Brick_Form_RespawnAllBricks>(respawnAll);
		// The respawn-all form turns plain between 5.9 and 6.1 s.
		EngineHost.RunSeconds(0.2f);
		AssertShownForm<Brick_Form>(respawnAll);
		EngineHost.RunSeconds(10f);
		AssertShownForm<Brick_Form>(Brick(14));   // a plain form has no timed change
	}

	[Fact]
	public void RespawnTimeAddsUpWithinItsBounds_AFormThatCannotBreakOnlyBounces()
	{
		mode.timeBeforeGameIsOver = 10f;
		scene.gameManager.StartGame();
		EngineHost.RunFrame();
		var brick = Brick(3);
		// A lower cap: each break adds the form's 3 s to the wait, so the second wait of 6 s is
		// clipped to 5.
		brick.respawnTime_Max = 5f;
		float[] waits = new float[3];
		for (int i = 0; i < waits.Length; i++)
		{
			Throw(brick);
			float broken = Time.time;
			mode.DestroyAllBalls();
			RunUntil(() => brick.brickState == BrickState.NORMAL, 8f);
			waits[i] = Time.time - broken;
		}
		Assert.Equal(3f, waits[0], 1);   // the plain form's 3 s
		Assert.Equal(5f, waits[1], 1);   // 6 s, kept under the brick's 5 s at most
		Assert.Equal(5f, waits[2], 1);

		// An unbreakable form stays NORMAL and still scores its 1.
		brick.currentBrickForm.canBreak = false;
		int score = mode.levelCurrentScore;
		Throw(brick);
		Assert.Equal(BrickState.NORMAL, brick.brickState);
		Assert.Equal(score + 1, mode.levelCurrentScore);
	}
}
