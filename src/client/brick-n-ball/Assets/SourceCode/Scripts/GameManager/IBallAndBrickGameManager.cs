/*
 * Declares a contract for spawning balls, optionally at a position, and respawning all bricks.
 */
using UnityEngine;

public interface IBallAndBrickGameManager
{
	void SpawnNewBall();
	void SpawnNewBallAtPosition(Vector3 spawnPosition);
	void RespawnAllBricks();
}
