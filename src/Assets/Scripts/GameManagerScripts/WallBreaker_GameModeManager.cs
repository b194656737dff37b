/*
 * Runs one round of a ball-and-brick game. Slider drags become a scrolling position value with
 * inertia, bricks are placed at that value, balls are stepped, and ball–ball and ball–brick
 * collisions are resolved. Score and time are tracked, and the best of each is kept in
 * PlayerPrefs. The gameState setter is the hub: each assignment sets the sound mute, adjusts the
 * music, unregisters every update delegate, and registers only the set for WAITING or PLAYING.
 * InitIfNecessary must run before balls or bricks are used. StartGame resets, queues a ball spawn
 * coroutine and enters PLAYING; once no balls remain and no spawn is pending, the game ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WallBreaker_GameModeManager : MonoBehaviour_CustomBase, IBallAndBrickGameManager {

	#region Constant
	public const string playerPrefsGameModeCode = "GameMode";
	public const string bestLevelTime_PlayerPrefsCode = "BEST_LEVEL_TIME";
	public const string bestLevelScore_PlayerPrefsCode = "BEST_LEVEL_SCORE";
	#endregion

	#region Game Mode
	public enum Difficulty {
		EASY,
		MEDIUM,
		HARD
	}

	[Header("Game Mode")]
	public string gameModeName = "ModeName";
	public Difficulty difficulty = Difficulty.MEDIUM;

	public delegate void OnScoreChange(int newScore);
	public event OnScoreChange onScoreChange;

	public delegate void OnTimeChange(float newTime);
	public event OnTimeChange onTimeChange;

	public event System.Action onGameOver;
	#endregion

	#region Bricks
	public BricksManager bricksManager;
	#endregion

	#region Inputs
	[Header("Inputs")]
	public SliderInput sliderInput;
	public float waitingInertialSpeed = 0f;
	[Range(0, 100)]
	public int influenceOfInertialSpeed = 0;
	[System.NonSerialized]
	public float inertialSpeed;
	public float initialPositionValue = 0f;
	[Range(0.0001f, 100f)]
	public float positionLerp = 10f;
	[Range(0.0001f, 100f)]
	public float inertialSpeedLerp = 1f;
	[Range(0f, 100f)]
	public float inertialSpeedLimitForNormalLerp = 20f;
	[Range(0f, 20f)]
	public float inertialSpeedOuterLimitLerp = 2f;
	private float positionValueTarget;
	public float positionValueCurrent { get; protected set; }
	public Camera gameCamera;
	float speed = 1f;

	// sound
	public SoundWithVolumeAndPitchFromFloat soundWithVolumeAndPitchFromFloat;
	
	protected void InitInputs() {
		if (sliderInput == null) {
			sliderInput = FindObjectOfType(typeof(SliderInput)) as SliderInput;
		}

		if (soundWithVolumeAndPitchFromFloat == null) {
			soundWithVolumeAndPitchFromFloat = FindObjectOfType(typeof(SoundWithVolumeAndPitchFromFloat)) as SoundWithVolumeAndPitchFromFloat;
		}

		if (gameCamera != null) {
			// speed becomes the reciprocal of how many screen pixels one world unit along X spans
			// at the origin. For example, with 50 pixels per unit, speed is 0.02, so a slider
			// delta of 50 moves the position value by 1.
			speed = speed / Vector3.Distance(gameCamera.WorldToScreenPoint(Vector3.zero), gameCamera.WorldToScreenPoint(Vector3.right));
		}
		
		positionValueTarget = initialPositionValue;
		positionValueCurrent = positionValueTarget;
	}

	protected void InputUpdate() {
		sliderInput.UpdateDeltaInputs();
		if (sliderInput.hasInput && sliderInput.IsInInputZone(sliderInput.cursorPosition)) {
			float deltaPosition = sliderInput.deltaSliderValue * speed;
			if (sliderInput.deltaTime > 0f) {
				if (influenceOfInertialSpeed > 0) {
					// Weighted running average of the measured speed. With influence 3, an old
					// speed of 4 and a new sample of 8, the result is (4*3+8)/4 = 5, so higher
					// influence smooths more.
					inertialSpeed = (inertialSpeed * influenceOfInertialSpeed + deltaPosition / sliderInput.deltaTime) / (influenceOfInertialSpeed + 1f);
				} else {
					inertialSpeed = deltaPosition / sliderInput.deltaTime;
				}
			}
			// The target accumulates the raw deltas, while the current value only eases toward it
			// by a fraction of Time.deltaTime*positionLerp each frame.
			positionValueTarget += deltaPosition;
			positionValueCurrent = Mathf.Lerp(positionValueCurrent, positionValueTarget, Time.deltaTime * positionLerp);
		} else {
			// inertia
			positionValueCurrent += inertialSpeed * Time.deltaTime;
			// Keeping the target equal to the current value stops the position from snapping back
			// to an old target when input resumes.
			positionValueTarget = positionValueCurrent;
			// Above the limit, speed decays at the outer rate, which is 2 by default against 1
			// below it. So a fast fling is braked harder until it drops under the limit.
			if (Mathf.Abs(inertialSpeed) > inertialSpeedLimitForNormalLerp) {
				inertialSpeed = Mathf.Lerp(inertialSpeed, 0f, Time.deltaTime * inertialSpeedOuterLimitLerp);
			} else {
				inertialSpeed = Mathf.Lerp(inertialSpeed, 0f, Time.deltaTime * inertialSpeedLerp);
			}
		}

		// sound
		if (soundWithVolumeAndPitchFromFloat != null) {
			// The sound receives speed normalized to 0..1, and any speed at or beyond
			// inertialSpeedLimitForNormalLerp gives 1.
			soundWithVolumeAndPitchFromFloat.SetFloatValue(Mathf.InverseLerp(0f, inertialSpeedLimitForNormalLerp, Mathf.Abs(inertialSpeed)));
		}
	}

	/// <summary>
	/// Used while WAITING: the position drifts at a constant speed with no player input, and the
	/// target follows so that later input starts from here.
	/// </summary>
	protected void WaitingFakeInputUpdate() {
		positionValueCurrent += waitingInertialSpeed * Time.deltaTime;
		positionValueTarget = positionValueCurrent;
	}
	#endregion

	#region Known Ball List
	[Header("Ball")]
	public GameObject ballPrefab;
	/// <summary>
	/// Live balls, stepped and collided by PhysicUpdate and removed by DestroyBall; created in
	/// InitIfNecessary or lazily by the spawn coroutine.
	/// </summary>
	protected List<Ball_Base> balls;
	[Range(0.0001f, 100f)]
	public float ballInitialSpeed = 3f;
	[Range(-360f, 360f)]
	public float ballSpawnAngleInDegrees = -90f;
	public Transform ballSpawnPlaceholder;
	[System.Serializable]
	public class BallSpawn {
		public Transform placeholder;
		public float spawnAngleInDegrees = -90f;
	}
	[SerializeField]
        public List<BallSpawn> additionnalBallSpawns;
	public GameObject particlesBallSpawn;
	public GameObject particlesBallDeath;
	public float delayBetweenParticleAndBallSpawn = 1f;
	/// <summary>
	/// True while SpawnBall_Coroutine is pending or running; it also keeps the game-over countdown
	/// reset while a spawn is on its way.
	/// </summary>
	protected bool spawnBallCalled;
	/// <summary>
	/// Pending bunches. Each bunch is one ball at ballSpawnPlaceholder plus one per additional
	/// spawn that has a placeholder.
	/// </summary>
	protected int ballsBunchToSpawn;

	void IBallAndBrickGameManager.SpawnNewBall() {
		SpawnBall();
	}
	void IBallAndBrickGameManager.SpawnNewBallAtPosition(Vector3 spawnPosition) {
		// Converts the angle to a direction in the XZ plane; -90 degrees gives (0, 0, -1).
		Vector3 spawnVelocityDirection = new Vector3(Mathf.Cos(ballSpawnAngleInDegrees * Mathf.Deg2Rad), 0f, Mathf.Sin(ballSpawnAngleInDegrees * Mathf.Deg2Rad));
		SpawnBallInstant(spawnPosition, spawnVelocityDirection);
	}
	#endregion

	#region Respawn Bricks
	/// <summary>
	/// Only bricks of type Brick_RespawnAfterTimeWithDifferentForm are forced to respawn; all other
	/// bricks are left as they are.
	/// </summary>
	void IBallAndBrickGameManager.RespawnAllBricks() {
		for (int iPath = 0; iPath < bricksManager.bricksPaths.Count; iPath++) {
			BricksManager_BricksPath currentBrickPath = bricksManager.bricksPaths[iPath];
			if (currentBrickPath != null) {
				for (int iBrick = 0; iBrick < currentBrickPath.bricksCount; iBrick++) {
					Brick_Base currentBrick = currentBrickPath.GetBrickWithoutIndexCheck(iBrick);
					if (currentBrick != null) {
						if (currentBrick is Brick_RespawnAfterTimeWithDifferentForm) {
							(currentBrick as Brick_RespawnAfterTimeWithDifferentForm).ForceRespawn();
						}
					}
				}
			}
		}
	}
	#endregion

	#region GameState
	private GameState _gameState;

	public bool debugStartGameAtStart = false;
	protected bool initialized = false;
	public enum GameState {
		WAITING,
		PLAYING,
		PAUSE,
		GAMEOVER,
		NONE
	}
	public bool availableOnlyInCompleteVersion;
	public GameState gameState {
		get {
			return _gameState;
		}
		private set {
			_gameState = value;

			// sound
			if (soundWithVolumeAndPitchFromFloat != null) {
				// The speed sound plays only in PLAYING and is muted in every other state.
				soundWithVolumeAndPitchFromFloat.selfMute = !(gameState == GameState.PLAYING);
			}

			// main music
			if (MainMusicManager.manager != null) {
				if (gameState == GameState.PLAYING) {
					MainMusicManager.manager.RestoreVolume();
				} else {
					MainMusicManager.manager.DecreaseTemporarilyVolume();
				}
			}

			// update delegate
			UpdateEventDispatcher.RemoveUpdateDelegate(WaitingFakeInputUpdate);
			UpdateEventDispatcher.RemoveUpdateDelegate(InputUpdate);
			UpdateEventDispatcher.RemoveUpdateDelegate(GameplayUpdate);
			UpdateEventDispatcher.RemoveUpdateDelegate(BricksUpdate);
			UpdateEventDispatcher.RemoveUpdateDelegate(CheckForBallOutOfScreenUpdate);
			// With this flag false, PhysicUpdate is removed from and added to the fixed-step list.
			bool isUpdateForPhysicIsTrue = false;
			if (isUpdateForPhysicIsTrue) {
				UpdateEventDispatcher.RemoveUpdateDelegate(PhysicUpdate);
			} else {
				UpdateEventDispatcher.RemoveFixedUpdateDelegate(PhysicUpdate);
			}

			switch (gameState) {
				case GameState.WAITING:
					// In WAITING, bricks animate and PhysicUpdate still places bricks and moves
					// any balls. There is no player input, no level time and no out-of-screen or
					// game-over check.
					UpdateEventDispatcher.AddUpdateDelegate(WaitingFakeInputUpdate);
					UpdateEventDispatcher.AddUpdateDelegate(BricksUpdate);
					if (isUpdateForPhysicIsTrue) {
						UpdateEventDispatcher.AddUpdateDelegate(PhysicUpdate);
					} else {
						UpdateEventDispatcher.AddFixedUpdateDelegate(PhysicUpdate);
					}
					break;
				case GameState.PLAYING:
					UpdateEventDispatcher.AddUpdateDelegate(InputUpdate);
					UpdateEventDispatcher.AddUpdateDelegate(GameplayUpdate);
					UpdateEventDispatcher.AddUpdateDelegate(BricksUpdate);
					UpdateEventDispatcher.AddUpdateDelegate(CheckForBallOutOfScreenUpdate);
					if (isUpdateForPhysicIsTrue) {
						UpdateEventDispatcher.AddUpdateDelegate(PhysicUpdate);
					} else {
						UpdateEventDispatcher.AddFixedUpdateDelegate(PhysicUpdate);
					}
					break;
				// PAUSE, GAMEOVER and NONE register nothing, so all per-frame work stops.
				case GameState.PAUSE:
					break;
				case GameState.GAMEOVER:
					break;
				case GameState.NONE:
					break;
				default:
					break;
			}
		}
	}

	protected void Start() {
		if (debugStartGameAtStart) {
			StartGame();
		}
	}

	protected void OnDisable() {
		// Leaving the scene or disabling the object unregisters every update delegate through the
		// setter.
		gameState = GameState.NONE;
	}

	public void ResetGameForWaiting() {
		ResetGame();
		gameState = GameState.WAITING;
	}
	
	protected void ResetGame() {
		// NONE is set first so that no update runs while balls and bricks are being reset.
		gameState = GameState.NONE;
		InitIfNecessary();

		// level
		levelCurrentTime = 0f;
		levelCurrentScore = 0;

		// inputs
		inertialSpeed = 0f;

		// balls
		CancelSpawnBall();
		DestroyAllBalls();

		// bricks
		bricksManager.ResetBricks();

		// level
		positionValueTarget = initialPositionValue;
		positionValueCurrent = positionValueTarget;
	}

	public void StartGame() {
		ResetGame();
		// The ball appears only after the coroutine's delay, but the state is PLAYING at once. The
		// pending spawn flag keeps the game-over check from firing in the meantime.
		SpawnBall();

		gameState = GameState.PLAYING;
	}

	/// <summary>
	/// Runs its body once. It creates the ball list, finds the input and sound components, sets the
	/// starting position and initializes the bricks there.
	/// </summary>
	public void InitIfNecessary() {
		if (!initialized) {
			initialized = true;

			// balls
			if (balls == null) {
				balls = new List<Ball_Base>();
			}

			InitInputs();

			bricksManager.Init(positionValueCurrent);

			// Update delegates
			gameState = gameState;
		}
	}
	#endregion

	#region Gameplay
	protected void GameplayUpdate() {
		// level time
		levelCurrentTime += Time.deltaTime;

		// Hands the current inertial speed to the bricks manager every frame while playing.
		bricksManager.SaveSpeed(inertialSpeed);
	}

	protected void BricksUpdate() {
		if (bricksManager != null) {
			for (int iPath = 0; iPath < bricksManager.bricksPaths.Count; iPath++) {
				BricksManager_BricksPath currentBrickPath = bricksManager.bricksPaths[iPath];
				if (currentBrickPath != null) {
					for (int iBrick = 0; iBrick < currentBrickPath.bricksCount; iBrick++) {
						Brick_Base currentBrick = currentBrickPath.GetBrick(iBrick);
						if (currentBrick != null) {
							currentBrick.ManualUpdate();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs in order: bricks are placed at the current position, every ball moves, and then
	/// collisions are tested against those new positions.
	/// </summary>
	protected void PhysicUpdate() {
		//// Input/level
		// place bricks (updated with input of level speed)
		bricksManager.PlaceBricks(positionValueCurrent);

		// balls move
		for (int i = 0; i < balls.Count; i++) {
			if (balls[i]) {
				balls[i].ManualUpdate();
			}
		}

		//// Collisions
		// balls
		for (int i = 0; i < balls.Count; i++) {
			Ball_Base currentBall = balls[i];
			if (currentBall != null) {
				Vector3 currentBallPosition = currentBall._transform.position;
				// Starting at i + 1 tests each pair of balls once.
				for (int iAfter = i + 1; iAfter < balls.Count; iAfter++) {
					Ball_Base otherBall = balls[iAfter];
					if (otherBall != null) {
						float distanceBetweenBallsWhereCollisionIsDetected = otherBall.collisionRadius + currentBall.collisionRadius;
						Vector3 otherBallPosition = otherBall._transform.position;
						// The per-axis checks reject distant pairs cheaply before the squared
						// distance test. For example, radii 0.5 and 0.3 give 0.8, so the pair
						// collides when the squared distance is at most 0.64.
						if (Mathf.Abs(currentBallPosition.x - otherBallPosition.x) <= distanceBetweenBallsWhereCollisionIsDetected
							&& Mathf.Abs(currentBallPosition.z - otherBallPosition.z) <= distanceBetweenBallsWhereCollisionIsDetected
							&& Vector3.SqrMagnitude(currentBallPosition - otherBallPosition) <= distanceBetweenBallsWhereCollisionIsDetected * distanceBetweenBallsWhereCollisionIsDetected) {
							Vector3 normalBallCollision = otherBall._transform.localPosition - currentBall._transform.localPosition;
							// The bounce happens only when the other ball is moving toward the
							// current one, so an overlapping pair that is already separating is
							// not bounced again.
							if (Vector3.Dot(otherBall.velocityDirection, normalBallCollision) < 0) {
								otherBall.BounceOnNormal(normalBallCollision, applyColorEffect: false);
								currentBall.BounceOnNormal(-normalBallCollision, applyColorEffect: false);
							}
						}
					}
				}

				// bricks
				float nearestBrickSquaredDistance = 10f;
				Brick_Base nearestBrick = null;
				for (int iPath = 0; iPath < bricksManager.bricksPaths.Count; iPath++) {
					BricksManager_BricksPath currentBrickPath = bricksManager.bricksPaths[iPath];
					if (currentBrickPath != null) {
						for (int iBrick = 0; iBrick < currentBrickPath.bricksCount; iBrick++) {
							Brick_Base currentBrick = currentBrickPath.GetBrickWithoutIndexCheck(iBrick);
							if (currentBrick != null && currentBrick.CanCollideWithBall()) {
								float distanceBetweenBallAndBrickWhereCollisionIsDetected = Brick_Base.collisionRadiusApproximation + currentBall.collisionRadius;
								Vector3 currentBrickPosition = currentBrick._transform.position;
								if (Mathf.Abs(currentBallPosition.x - currentBrickPosition.x) <= distanceBetweenBallAndBrickWhereCollisionIsDetected
									&& Mathf.Abs(currentBallPosition.z - currentBrickPosition.z) <= distanceBetweenBallAndBrickWhereCollisionIsDetected) {
									if (nearestBrick == null || nearestBrickSquaredDistance > Vector3.SqrMagnitude(currentBallPosition - currentBrickPosition)) {
										nearestBrick = currentBrick;
										nearestBrickSquaredDistance = Vector3.SqrMagnitude(currentBallPosition - currentBrickPosition);
									}
								}
							}
						}
					}
				}

				if (nearestBrick != null) {
					if (nearestBrick.CollideWithBall(currentBall)) {
						// A hit's score is multiplied by the number of live balls; with 3 balls, a
						// hit worth 10 adds 30.
						IncreaseScore(nearestBrick.GetScoreForHit(), balls.Count);
						nearestBrick.HasCollidedWithBall(currentBall, this);
					}
				}
			}
		}
	}
	#endregion

	#region Level
	private float _levelCurrentTime;
	public float levelCurrentTime {
		get {
			return _levelCurrentTime;
		}
		protected set {
			_levelCurrentTime = value;
			// The best time is updated on every set, so it records the longest time reached in a
			// round.
			bestLevelTime = _levelCurrentTime;

			if (onTimeChange != null) {
				onTimeChange(_levelCurrentTime);
			}
		}
	}

	public float bestLevelTime {
		get {
			// The key joins mode code, game mode name and field code with dots, for example
			// "GameMode.ModeName.BEST_LEVEL_TIME", so each named mode keeps its own best.
			return PlayerPrefs.GetFloat(playerPrefsGameModeCode + "." + gameModeName + "." + bestLevelTime_PlayerPrefsCode, 0f);
		}
		set {
			if (value > bestLevelTime) {
				PlayerPrefs.SetFloat(playerPrefsGameModeCode + "." + gameModeName + "." + bestLevelTime_PlayerPrefsCode, value);
			}
		}
	}

	private int _levelCurrentScore;
	public int levelCurrentScore {
		get {
			return _levelCurrentScore;
		}
		protected set {
			_levelCurrentScore = value;
			// The int score is stored as a float best, and only if it is higher than the saved
			// one.
			bestLevelScore = _levelCurrentScore;

			if (onScoreChange != null) {
				onScoreChange(_levelCurrentScore);
			}
		}
	}

	public float bestLevelScore {
		get {
			return PlayerPrefs.GetFloat(playerPrefsGameModeCode + "." + gameModeName + "." + bestLevelScore_PlayerPrefsCode, 0f);
		}
		set {
			if (value > bestLevelScore) {
				PlayerPrefs.SetFloat(playerPrefsGameModeCode + "." + gameModeName + "." + bestLevelScore_PlayerPrefsCode, value);
			}
		}
	}

	protected void IncreaseScore(int increaseAmount, int scoreMultiplier = 1) {
		increaseAmount *= scoreMultiplier;
		levelCurrentScore += increaseAmount;
	}
	#endregion

	#region Ball Management
	protected void SpawnBall() {
		// Only one coroutine runs at a time. Further calls just add bunches, which the running
		// loop consumes before it finishes.
		ballsBunchToSpawn++;

		if (!spawnBallCalled) {	// if we were not waiting for spawn (so no spawn started)
			spawnBallCalled = true;
			StartCoroutine("SpawnBall_Coroutine");
		}
	}

	protected void CancelSpawnBall() {
		spawnBallCalled = false;
		ballsBunchToSpawn = 0;
		// Stopping by the same string name used in StartCoroutine ends any pending spawn, and the
		// counters are cleared so nothing spawns later.
		StopCoroutine("SpawnBall_Coroutine");
	}
	
	protected IEnumerator SpawnBall_Coroutine() {
		yield return new WaitForEndOfFrame();

		while (ballsBunchToSpawn > 0) {
			if (balls == null) {
				// Sized for one bunch: the main ball plus one per additional spawn.
				balls = new List<Ball_Base>(1 + (additionnalBallSpawns != null ? additionnalBallSpawns.Count : 0));
			}
			Vector3 spawnVelocityDirection = new Vector3(Mathf.Cos(ballSpawnAngleInDegrees * Mathf.Deg2Rad), 0f, Mathf.Sin(ballSpawnAngleInDegrees * Mathf.Deg2Rad));
			if (particlesBallSpawn != null) {
				// Spawn particles appear at each placeholder, facing the launch direction, and the
				// balls follow after delayBetweenParticleAndBallSpawn seconds. Additional spawns
				// without a placeholder are skipped, both here and for the balls.
				Instantiate(particlesBallSpawn, ballSpawnPlaceholder.position, Quaternion.LookRotation(spawnVelocityDirection, Vector3.up));
				if (additionnalBallSpawns != null && additionnalBallSpawns.Count > 0) {
					for (int ballSpawnIndex = 0; ballSpawnIndex < additionnalBallSpawns.Count; ballSpawnIndex++) {
						if (additionnalBallSpawns[ballSpawnIndex].placeholder != null) {
							Vector3 additionnalSpawnVelocityDirection = new Vector3(Mathf.Cos(additionnalBallSpawns[ballSpawnIndex].spawnAngleInDegrees * Mathf.Deg2Rad), 0f, Mathf.Sin(additionnalBallSpawns[ballSpawnIndex].spawnAngleInDegrees * Mathf.Deg2Rad));
							Instantiate(particlesBallSpawn, additionnalBallSpawns[ballSpawnIndex].placeholder.position, Quaternion.LookRotation(additionnalSpawnVelocityDirection, Vector3.up));
						}
					}
				}
			}

			yield return new WaitForSeconds(delayBetweenParticleAndBallSpawn);

			SpawnBallInstant(ballSpawnPlaceholder.position, spawnVelocityDirection);
			if (additionnalBallSpawns != null && additionnalBallSpawns.Count > 0) {
				for (int ballSpawnIndex = 0; ballSpawnIndex < additionnalBallSpawns.Count; ballSpawnIndex++) {
					if (additionnalBallSpawns[ballSpawnIndex].placeholder != null) {
						Vector3 additionnalSpawnVelocityDirection = new Vector3(Mathf.Cos(additionnalBallSpawns[ballSpawnIndex].spawnAngleInDegrees * Mathf.Deg2Rad), 0f, Mathf.Sin(additionnalBallSpawns[ballSpawnIndex].spawnAngleInDegrees * Mathf.Deg2Rad));
						SpawnBallInstant(additionnalBallSpawns[ballSpawnIndex].placeholder.position, additionnalSpawnVelocityDirection);
					}
				}
			}
			ballsBunchToSpawn--;
		}

		// Cleared only after every bunch is spawned, which lets a later SpawnBall start a new
		// coroutine.
		spawnBallCalled = false;
	}

	/// <summary>
	/// withAngle rotates only the ball's graphics; when it is 0, no rotation is applied.
	/// </summary>
	protected void SpawnBallInstant(Vector3 spawnPosition, Vector3 spawnVelocityDirection, float withAngle = 0f) {
		GameObject ball_Obj = Instantiate(ballPrefab, spawnPosition, Quaternion.identity) as GameObject;
		
		Ball_Base ball = ball_Obj.GetComponent<Ball_Base>();

		ball.targetSpeed = ballInitialSpeed;
		ball.SetSpeed(ball.targetSpeed);

		if (withAngle != 0f) {
			ball.RotateGraphics(withAngle);
		}
		
		// start with ball start velocity
		ball.velocityDirection = spawnVelocityDirection;

		// Adding the ball to the list makes PhysicUpdate move it and collide it from the next
		// physics step on.
		balls.Add(ball);
	}
	
	protected void CheckForBallOutOfScreenUpdate() {
		// The loop walks backward because DestroyBall removes balls from the list.
		for (int i = balls.Count - 1; 0 <= i; i--) {
			Ball_Base currentBall = balls[i];
			 Vector3 viewportPosition = gameCamera.WorldToViewportPoint(currentBall._transform.position);
			if (viewportPosition.x < 0f || viewportPosition.x > 1f
			    || viewportPosition.y < 0f || viewportPosition.y > 1f) {
				 DestroyBall(currentBall);
			}
		}

		// Game over needs no balls and no pending spawn for longer than timeBeforeGameIsOver. With
		// 1 second, the countdown restarts whenever a ball exists or a spawn is queued.
		if (!spawnBallCalled && balls.Count <= 0) {
			timeSinceGameShouldEnd += Time.deltaTime;
			if (timeSinceGameShouldEnd > timeBeforeGameIsOver) {
				GameIsOver();
			}
		} else {
			timeSinceGameShouldEnd = 0f;
		}
	}
	
	public void DestroyBall(Ball_Base oldBall, bool withEffect = true) {
		// Ensures the ball list exists before removing from it.
		InitIfNecessary();
		
		balls.Remove(oldBall);

		if (withEffect) {
			if (particlesBallDeath != null) {
				Instantiate(particlesBallDeath, oldBall._transform.position, Quaternion.identity);
			}
		}
		Destroy(oldBall.gameObject);
	}
	
	public void DestroyAllBalls(bool withEffect = false) {
		InitIfNecessary();

		// The loop walks backward so that each removal leaves the indices still to visit
		// unchanged.
		for (int i = balls.Count - 1; i >= 0; i--) {
			DestroyBall(balls[i], withEffect);
		}
	}
	#endregion

	#region Game Over
	// IMPORTANT : GameIsOver warn eventList OnGameIsOver.
	protected float timeSinceGameShouldEnd = -100f;
	[Range(0f, 10f)]
	public float timeBeforeGameIsOver = 1f;
	
	protected void GameIsOver() {
		// Entering GAMEOVER unregisters CheckForBallOutOfScreenUpdate, so the event fires once.
		// The remaining balls are removed afterwards without death particles.
		gameState = GameState.GAMEOVER;

		if (onGameOver != null) {
			onGameOver();
		}
		DestroyAllBalls();
	}
	#endregion

	#region Pause
	public void PauseGame() {
		// Pause works only from PLAYING and resume only from PAUSE, so neither call can revive a
		// round that is over or not yet started.
		if (gameState == GameState.PLAYING) {
			gameState = GameState.PAUSE;
		}
	}

	public void ResumeGame() {
		if (gameState == GameState.PAUSE) {
			gameState = GameState.PLAYING;
		}
	}
	#endregion
}
