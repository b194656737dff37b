/*
 * Describes one brick on a path: its footprint, its place on the path and how it bounces a ball. A
 * BricksManager_BricksPath calls Init on each brick it spawns. From then on the brick knows its
 * path and its distance along it. CollideWithBall tests the ball against a box around the brick.
 * If the ball hits, it changes the ball's direction and passes the path's movement on to the ball.
 * The virtual score, collision and update hooks do nothing here. Subclasses override them to add
 * breaking and respawn behaviour.
 */
using UnityEngine;

[SelectionBase]
public class Brick_Base : MonoBehaviour_CustomBase, SmoothPath.IElementOnPath {

    /// <summary>
    /// Approximate radius of the brick for collision checks elsewhere; CollideWithBall uses the box
    /// sizes below instead.
    /// </summary>
    public const float collisionRadiusApproximation = 0.56f;

    /// <summary>
    /// Width of the brick box along its local x axis (the left vector in CollideWithBall). The test
    /// uses half of it, 0.5.
    /// </summary>
    public const float xSize = 1f;
    /// <summary>
    /// Depth of the brick box along its local z axis (the forward vector). The test uses half of
    /// it, 0.25.
    /// </summary>
    public const float zSize = 0.5f;

    protected BricksManager_BricksPath _owner; // WARNING, CAN BE NULL !

    /// <summary>
    /// Distance along the path, set only by Init. GetPathPosition returns it, and CollideWithBall
    /// adds it to the path's current offset.
    /// </summary>
    protected float positionOnPath;

    /// <summary>
    /// Stays -1 until Init gives the brick its slot in the path's config list.
    /// </summary>
    protected int _indexInBricksArray = -1; // NE PAS METTRE cette variable à readonly
    public int indexInBricksArray { get { return _indexInBricksArray; } }

    protected virtual void Awake() {
        
    }

    protected virtual void OnDestroy() {
        
    }

    /// <summary>
    /// The path passes its own slot index i and i times the slot spacing as the position. Called
    /// once right after the brick is instantiated.
    /// </summary>
    public virtual void Init(BricksManager_BricksPath owner, int internalIndexInBricksArray, float brickPositionOnPath) {
        _owner = owner;
        _indexInBricksArray = internalIndexInBricksArray;
        positionOnPath = brickPositionOnPath;
    }

    public virtual void ManualUpdate() {

    }

    /// <summary>
    /// Base bricks give no score; Brick_RespawnAfterTimeWithDifferentForm returns its current
    /// form's score.
    /// </summary>
    public virtual int GetScoreForHit() {
        return 0;
    }

    public virtual bool CanCollideWithBall() {
        return true;
    }

    public virtual void HasCollidedWithBall(Ball_Base collidingBall, IBallAndBrickGameManager ballAndBrickGameManager) {

    }

    /// <summary>
    /// Reads the manager's angle in degrees (0 to 90) and converts it to radians. Without a path or
    /// a manager it falls back to PI/4, which is 45 degrees.
    /// </summary>
    public float brickSideTrajectoryAngleInRadiansFromPath {
        get {
            if(_owner != null && _owner.owner != null) {
                return _owner.owner.brickSideTrajectoryAngleFromPath * Mathf.Deg2Rad;
            }
            return Mathf.PI/4f;
        }
    }

    #region Functions utiles pour BricksManager
    /// <summary>
    /// Tests the ball's centre against the brick box, widened on every side by the ball's radius.
    /// In brick space x runs along forward and z along left. Example: a ball of radius 0.2 is in
    /// range when |x| &lt;= 0.45 and |z| &lt;= 0.7. The region the centre lies in decides how the
    /// ball bounces. Returns whether a bounce was applied.
    /// </summary>
    public bool CollideWithBall(Ball_Base collidingBall) {
        bool collided = false;
        
        var forward = _transform.TransformDirection(0, 0, 1);
        var left = _transform.TransformDirection(1, 0, 0);

        // The world-space offset is projected onto the brick's own axes below, so scaling of the
        // transform is not taken into account.
        var localBallPosition = collidingBall._transform.position - _transform.position;

        float dot_ballDirection_forward = Vector3.Dot(forward, collidingBall.velocityDirection);
        float dot_ballDirection_left = Vector3.Dot(left, collidingBall.velocityDirection);

        float x = Vector3.Dot(forward, localBallPosition);
        float z = Vector3.Dot(left, localBallPosition);

        if(Mathf.Abs(x) <= zSize / 2f + collidingBall.collisionRadius
            && Mathf.Abs(z) <= xSize / 2f + collidingBall.collisionRadius) {
            // The centre is behind the back face. The ball reflects only if it is still moving
            // toward the brick, which stops a ball that is leaving from being bounced again.
            if(x <= -zSize / 2f) {
                if(dot_ballDirection_forward > 0) {
                    collidingBall.BounceOnNormal(-forward);
                    collided = true;
                }
            }
            else if(x >= zSize / 2f) {
                if(dot_ballDirection_forward < 0) {
                    // bounce positif / côté "haut" du mesh
                    collidingBall.BounceOnNormal(forward);
                    collided = true;
                }
            }
            else if(z < -xSize / 2f) {
                if(x < 0)
                    collidingBall.BounceToDirection(-left * Mathf.Cos(brickSideTrajectoryAngleInRadiansFromPath) - forward * Mathf.Sin(brickSideTrajectoryAngleInRadiansFromPath));
                else
                    collidingBall.BounceToDirection(-left * Mathf.Cos(brickSideTrajectoryAngleInRadiansFromPath) + forward * Mathf.Sin(brickSideTrajectoryAngleInRadiansFromPath));
                collided = true;
            }
            else if(z > xSize / 2f) {
                if(x < 0)
                    collidingBall.BounceToDirection(left * Mathf.Cos(brickSideTrajectoryAngleInRadiansFromPath) - forward * Mathf.Sin(brickSideTrajectoryAngleInRadiansFromPath));
                else
                    collidingBall.BounceToDirection(left * Mathf.Cos(brickSideTrajectoryAngleInRadiansFromPath) + forward * Mathf.Sin(brickSideTrajectoryAngleInRadiansFromPath));
                collided = true;
            }
            else {
                // collision sur les côté du mesh dans le plan XZ
                
                float cosAngle = Mathf.Cos(brickSideTrajectoryAngleInRadiansFromPath);
                float sinAngle = Mathf.Sin(brickSideTrajectoryAngleInRadiansFromPath);
                // Skips the bounce when the ball already moves away on its side faster than the
                // sine of the angle. Example at 45 degrees: a forward component of 0.8 on the x >
                // 0 side gives no bounce, and 0.5 does.
                if(Mathf.Sign(x) * dot_ballDirection_forward < sinAngle) {
                    collidingBall.BounceToDirection(Mathf.Sign(dot_ballDirection_left) * left * cosAngle + Mathf.Sign(x) * forward * sinAngle);
                    collided = true;
                }
            }
        }

        // The direction is sampled where the brick currently sits, which is its own distance plus
        // the path's running offset. Bricks with no path give no movement effect.
        if(collided && _owner != null) {
            collidingBall.WallMovementEffect(_owner.GetPositiveDirectionVector(GetPathPosition() + _owner.GetPathPositionCurrentOffset()), _owner.selfInputSpeed);
        }
        
        return collided;
    }

    #region Implémentation Iinterface IElementOnPath
    public Transform GetTransform() {
        return _transform;
    }

    public Rigidbody GetRigidbody() {
        return _rigidbody;
    }

    public float GetPathPosition() {
        return positionOnPath;
    }
    #endregion

    #endregion

}
