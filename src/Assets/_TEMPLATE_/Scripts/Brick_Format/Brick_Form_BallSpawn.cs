/*
 * A brick form that asks the game manager to spawn one extra ball each time it breaks.
 */
using UnityEngine;

public class Brick_Form_BallSpawn : Brick_Form {
    public override void HasCollidedWithBall(Ball_Base collidingBall, IBallAndBrickGameManager ballAndBrickGameManager) {
        base.HasCollidedWithBall(collidingBall, ballAndBrickGameManager);

        // With no game manager there is nothing to spawn into, so the hit has no extra effect.
        if (ballAndBrickGameManager != null)
        {
            ballAndBrickGameManager.SpawnNewBall();
        }
    }
}
