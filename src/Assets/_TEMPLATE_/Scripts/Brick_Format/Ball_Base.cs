using UnityEngine;

// Ball moving on the XZ plane (its height never changes), moved by its game manager in ManualUpdate.
// The game manager and the bricks detect the collisions and tell the ball how to bounce.
public class Ball_Base : MonoBehaviour_CustomBase {

    [Header("Collision")]
    public float collisionRadius = 0.25f;

    [Header("Speed")]
    public float targetSpeed = 3f;
    [Range(0f, 10f)]
    public float speedBackToTargetLerp = 0.5f; // a speed changed by SetSpeed goes back to targetSpeed (0 : never)
    private float _speed;
    public float speed { get { return _speed; } }

    [Header("Wall movement effect")]
    [Range(0f, 1f)]
    public float wallMovementInfluence = 0.05f; // part of the wall speed added to the ball direction
    [Range(0f, 1f)]
    public float wallMovementMaxEffect = 0.5f;

    [Header("Graphics")]
    public Transform graphics; // rotated by RotateGraphics (this transform if empty)
    public Renderer graphicsRenderer; // coloured on bounce (first renderer found in children if empty)
    public Color bounceColor = Color.white;
    public float bounceColorDuration = 0.2f;

    protected Color normalColor;
    protected bool colorEffectActive = false;
    protected float colorEffectStartTime;

    private Vector3 _velocityDirection = Vector3.forward;
    public Vector3 velocityDirection {
        get {
            return _velocityDirection;
        }
        set {
            value.y = 0f;
            if(value.sqrMagnitude > 0f) {
                _velocityDirection = value.normalized;
            }
        }
    }

    public void SetSpeed(float newSpeed) {
        _speed = Mathf.Max(0f, newSpeed);
    }

    // called on each physics step
    public void ManualUpdate() {
        float deltaTime = Time.deltaTime;

        if(speedBackToTargetLerp > 0f && _speed != targetSpeed) {
            _speed = Mathf.Lerp(_speed, targetSpeed, deltaTime * speedBackToTargetLerp);
        }

        // velocityDirection has no y : the ball stays at its height
        _transform.position += _velocityDirection * (_speed * deltaTime);
    }

    #region Bounces
    // reflects the direction on the normal, when the ball goes against it
    public void BounceOnNormal(Vector3 normal, bool applyColorEffect = true) {
        normal.y = 0f;
        if(normal.sqrMagnitude <= 0f) {
            return;
        }
        normal.Normalize();

        float dot = Vector3.Dot(_velocityDirection, normal);
        if(dot < 0f) {
            velocityDirection = _velocityDirection - 2f * dot * normal;
            if(applyColorEffect) {
                StartColorEffect();
            }
        }
    }

    public void BounceToDirection(Vector3 direction) {
        velocityDirection = direction;
        StartColorEffect();
    }

    // the moving wall drags the ball's direction toward its own movement
    public void WallMovementEffect(Vector3 wallDirection, float wallSpeed) {
        wallDirection.y = 0f;
        if(wallDirection.sqrMagnitude <= 0f) {
            return;
        }
        Vector3 drag = wallDirection.normalized * (wallSpeed * wallMovementInfluence);
        drag = Vector3.ClampMagnitude(drag, wallMovementMaxEffect);
        velocityDirection = _velocityDirection + drag;
    }
    #endregion

    #region Graphics
    public void RotateGraphics(float angle) {
        Transform t = graphics != null ? graphics : _transform;
        t.Rotate(Vector3.up, angle, Space.World);
    }

    protected Renderer usedRenderer {
        get {
            if(graphicsRenderer == null) {
                graphicsRenderer = GetComponentInChildren<Renderer>();
            }
            return graphicsRenderer;
        }
    }

    protected void StartColorEffect() {
        if(usedRenderer == null || bounceColorDuration <= 0f) {
            return;
        }
        if(!colorEffectActive) {
            normalColor = usedRenderer.material.color;
        }
        colorEffectActive = true;
        colorEffectStartTime = Time.time;
        usedRenderer.material.color = bounceColor;
    }

    protected void Update() {
        if(colorEffectActive) {
            if(usedRenderer == null) {
                colorEffectActive = false;
                return;
            }
            float completion = (Time.time - colorEffectStartTime) / bounceColorDuration;
            if(completion >= 1f) {
                colorEffectActive = false;
                usedRenderer.material.color = normalColor;
            }
            else {
                usedRenderer.material.color = Color.Lerp(bounceColor, normalColor, completion);
            }
        }
    }
    #endregion
}
