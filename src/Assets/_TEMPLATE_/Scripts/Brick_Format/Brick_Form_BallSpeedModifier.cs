/*
 * A brick form that speeds up the ball that breaks it.
 */
using UnityEngine;

public class Brick_Form_BallSpeedModifier : Brick_Form {

    [Header("Speed modifier")]
    public float speedStepOnBounceMultiplier = 0.1f;
    
    public override void HasCollidedWithBall(Ball_Base collidingBall, IBallAndBrickGameManager ballAndBrickGameManager) {
        base.HasCollidedWithBall(collidingBall, ballAndBrickGameManager);

        if(collidingBall != null) {
            // The increase is a fraction of the ball's target speed. Example: with the default 0.1
            // and a targetSpeed of 10, each break adds 1 to the current speed.
            collidingBall.SetSpeed(collidingBall.speed + speedStepOnBounceMultiplier * collidingBall.targetSpeed);
        }
    }
}
