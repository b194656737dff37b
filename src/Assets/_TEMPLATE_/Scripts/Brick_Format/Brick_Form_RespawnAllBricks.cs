/// <summary>
/// A brick form that, when it breaks, asks the game manager to respawn every brick; a null manager
/// skips this.
/// </summary>
public class Brick_Form_RespawnAllBricks : Brick_Form {

    public override void HasCollidedWithBall(Ball_Base collidingBall, IBallAndBrickGameManager ballAndBrickGameManager) {
        base.HasCollidedWithBall(collidingBall, ballAndBrickGameManager);

        if(ballAndBrickGameManager != null) {
            ballAndBrickGameManager.RespawnAllBricks();
        }
    }
}
