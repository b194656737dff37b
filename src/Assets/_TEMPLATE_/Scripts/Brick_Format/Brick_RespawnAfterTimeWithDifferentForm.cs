/*
 * A brick that changes between several child Brick_Form objects and disappears for a while after a
 * break. The brickState setter is where the display is driven. Each assignment hides every form
 * and, in NORMAL, shows the current one and arms its optional timed change. ManualUpdate counts
 * down the inactive time and the timed change. It fires the respawn particles on the frame the
 * countdown passes their threshold. HasCollidedWithBall handles a hit: particles, a longer respawn
 * delay, the form's own effect, then the next form index and INACTIVE. Init needs brickForms to be
 * set and non-empty, because it takes the index modulo its length.
 */
using UnityEngine;
using System.Xml.Serialization;

public class Brick_RespawnAfterTimeWithDifferentForm : Brick_Base {
    
    #region Cycle de vie : OnEnable / Init
    protected void OnEnable() {
        // Assigning the state to itself reruns the setter, so the child form objects match the
        // state again when the brick is re-enabled.
        brickState = brickState; // forcing the activation and deactivation of respective Brick_Forms if necessary
    }

    public override void Init(BricksManager_BricksPath owner, int internalIndexInBricksArray, float brickPositionOnPath) {
        base.Init(owner, internalIndexInBricksArray, brickPositionOnPath);

        // Adding the length before the modulo lets negative indices wrap around. Example with 3
        // forms: -1 becomes (-1 + 3) % 3 = 2. This works for values down to minus the length.
        currentBrickFormIndex = (GetInitialBrickFormIndex() + brickForms.Length) % brickForms.Length; // to place the index in bounds

        brickState = BrickState.NORMAL; // forcing the activation of the right Brick_Form
    }
    #endregion

    /// <summary>
    /// Uses the same equal-chance draw as Brick_Form: the main initial index or one of the extra
    /// ones.
    /// </summary>
    protected int GetInitialBrickFormIndex() {
        if(additionnalInitialBrickFormIndex != null && additionnalInitialBrickFormIndex.Length > 0) {
            int i = Random.Range(-1, additionnalInitialBrickFormIndex.Length); // max = (additionnalInitialBrickFormIndex.Length - 1)
            if(i == -1) {
                return initialBrickFormIndex;
            }
            else {
                return additionnalInitialBrickFormIndex[Mathf.Clamp(i, 0, additionnalInitialBrickFormIndex.Length - 1)];
            }
        }
        else {
            return initialBrickFormIndex;
        }
    }

    #region Respawn et Changement de forme
    public int currentBrickFormIndex {
        get {
            return _currentBrickFormIndex;
        }
        protected set {
            if(brickForms != null) {
                _currentBrickFormIndex = Mathf.Clamp(value, 0, brickForms.Length);
            }
            else {
                _currentBrickFormIndex = value;
            }
        }
    }

    /// <summary>
    /// Returns null whenever the index falls outside the array, so every caller checks for null.
    /// </summary>
    public Brick_Form currentBrickForm {
        get {
            if(brickForms != null && 0 <= currentBrickFormIndex && currentBrickFormIndex < brickForms.Length) {
                return brickForms[currentBrickFormIndex];
            }
            return null;
        }
    }

    // PRIVATE !
    private BrickState _brickState = BrickState.NORMAL;
    public BrickState brickState {
        get {
            return _brickState;
        }
        // The setter runs its side effects even when the value is unchanged. Init, OnEnable and
        // the timed change rely on this to refresh which form is shown.
        protected set {
            _brickState = value;
            switch(brickState) {
                case BrickState.INACTIVE:
                    if(brickForms != null) {
                        for(int i = 0; i < brickForms.Length; i++) {
                            var brickForm = brickForms[i];
                            if(brickForm != null) {
                                brickForm.gameObject.SetActive(false);
                            }
                        }
                    }
                    break;
                case BrickState.NORMAL:
                    if(brickForms != null) {
                        for(int i = 0; i < brickForms.Length; i++) {
                            var brickForm = brickForms[i];
                            if(brickForm != null) {
                                brickForm.gameObject.SetActive(false);
                            }
                        }
                    }
                    Brick_Form formWillBeDisplayed = currentBrickForm;
                    if(formWillBeDisplayed != null) {
                        formWillBeDisplayed.gameObject.SetActive(true);
                        // Each newly shown form decides for itself whether a timed change is
                        // pending. A form without one clears the flag left by the previous form.
                        formChangePlanned = formWillBeDisplayed.automaticallyChangeFormAfterTime;
                        if(formChangePlanned) {
                            // The countdown restarts from the full time whenever the state is set
                            // to NORMAL.
                            remainingTimeBeforeChange = formWillBeDisplayed.changeFormTime;
                        }
                    }
                    break;
                default:
                    DebugHelper.LogWarning("brickState should not be default");
                    break;
            }
        }
    }

    /// <summary>
    /// Only a hidden brick is brought back, and it appears at once in its current form. No respawn
    /// particles are spawned on this path.
    /// </summary>
    public void ForceRespawn() {
        if(brickState == BrickState.INACTIVE) {
            remainingTimeInactive = 0;
            brickState = BrickState.NORMAL;
        }
    }
    #endregion

    #region Mise à jour à la frame
    /// <summary>
    /// Called by code outside this class rather than by Unity each frame. It uses Time.deltaTime,
    /// so it must be called once per frame.
    /// </summary>
    public override void ManualUpdate() {
        base.ManualUpdate();
        float deltaTime = Time.deltaTime;

        var cForm = currentBrickForm;

        switch(brickState) {
            case BrickState.INACTIVE:
                if (cForm != null && cForm.brickRespawn_Particles != null)
                {
                    // True only on the frame where the remaining time passes the threshold.
                    // Example: with a threshold of 0.75, remaining time 0.8 and deltaTime 0.1, 0.8
                    // >= 0.75 and 0.75 > 0.7, so the particles spawn. On the next frame 0.7 is
                    // below 0.75 and nothing spawns. A respawn delay shorter than the threshold
                    // never spawns them.
                    if (remainingTimeInactive >= cForm.brickRespawnParticles_PreSpawnRemainingTime &&
                       ( cForm.brickRespawnParticles_PreSpawnRemainingTime > (remainingTimeInactive - deltaTime)
                    ))
                    {
                        GameObject newParticules = Instantiate(cForm.brickRespawn_Particles, _transform.position, _transform.rotation) as GameObject;
                        // Parented to the brick so the particles move with it along the path.
                        newParticules.transform.parent = _transform;
                    }
                }
                else if (brickRespawn_Particles != null)
                {
                    if (remainingTimeInactive >= brickRespawnParticles_PreSpawnRemainingTime &&
                       ( brickRespawnParticles_PreSpawnRemainingTime > (remainingTimeInactive - deltaTime)
                    ))
                    {
                        GameObject newParticules = Instantiate(brickRespawn_Particles, _transform.position, _transform.rotation) as GameObject;
                        newParticules.transform.parent = _transform;
                    }
                }                

                remainingTimeInactive -= deltaTime;
                if(remainingTimeInactive <= 0) {
                    remainingTimeInactive = 0f;
                    // The form index was already moved on during the break, so the brick comes
                    // back in its next form.
                    brickState = BrickState.NORMAL;
                }
                break;
            case BrickState.NORMAL:
                if(formChangePlanned) {
                    remainingTimeBeforeChange -= deltaTime;
                    if(remainingTimeBeforeChange <= 0) {
                        // This stops further changes until the setter below arms a new one, which
                        // it does only if the new form has a timed change of its own.
                        formChangePlanned = false; // preventing new changes to occur
                        remainingTimeBeforeChange = 0f;
                        // The step comes from the form that is leaving, and the sum wraps into
                        // range as in Init.
                        currentBrickFormIndex = (currentBrickFormIndex + cForm.GetIndexIncrementForTimeBasedFormChange() + brickForms.Length) % brickForms.Length; // to place the index in bounds
                        brickState = BrickState.NORMAL; // forcing the activation of the right Brick_Form
                    }
                }
                break;
            default:
                break;
        }
    }
    #endregion

    #region Fonctions Utiles pour le BricksManager
    public override int GetScoreForHit() {
        var bForm = currentBrickForm;
        // Hidden bricks and bricks without a valid form fall back to the base score of 0.
        if(brickState == BrickState.NORMAL && bForm != null) {
            return bForm.scoreForHit;
        }
        return base.GetScoreForHit();
    }

    public override bool CanCollideWithBall() {
        return brickState == BrickState.NORMAL;
    }

    /// <summary>
    /// A hit on a breakable form plays the break particles, adds to the respawn delay, runs the
    /// form's own effect, moves to the next form index and hides the brick. A hit on an unbreakable
    /// form plays only its collision particles.
    /// </summary>
    public override void HasCollidedWithBall(Ball_Base collidingBall, IBallAndBrickGameManager ballAndBrickGameManager) {
        if(brickState == BrickState.NORMAL) {
            Brick_Form cForm = currentBrickForm;
            if(cForm != null) {
                if (cForm.canBreak)
                {
                    var brokenParticules = cForm.brickBreak_Particles;
                    if (brokenParticules != null)
                    {
                        // The form's break particles take priority. The brick's own break
                        // particles are used only when the form has none.
                        Instantiate(brokenParticules, _transform.position, _transform.rotation);
                    }
                    else if (brickBreak_Particles != null)
                    {
                        Instantiate(brickBreak_Particles, _transform.position, _transform.rotation);
                    }

                    // Resetting before the add makes this break's delay exactly the form's
                    // increase amount.
                    if (cForm.resetRespawnTime) {
                        respawnTime = 0f;
                    }

                    respawnTime += cForm.respawnTimeIncreaseAmount;

                    // respawnTime itself keeps growing; only the countdown is clamped. Example
                    // with an increase of 5 and a range of 0 to 60: successive breaks wait 5, 10,
                    // 15 seconds and so on, and from the twelfth break the wait stays at 60.
                    remainingTimeInactive = Mathf.Clamp(respawnTime, respawnTime_Min, respawnTime_Max);

                    // The form's effect runs before the index changes, so it is always the form
                    // that was hit.
                    cForm.HasCollidedWithBall(collidingBall, ballAndBrickGameManager);
                    currentBrickFormIndex = (currentBrickFormIndex + cForm.GetIndexIncrementForRespawnBasedFormChange() + brickForms.Length) % brickForms.Length; // to place the index in bounds
                    numberOfCollisionDone += 1;

                    // Hides all forms and starts the countdown handled in ManualUpdate.
                    brickState = BrickState.INACTIVE;
                }
                else
                {
                    var breakWithoutBreakParticules = cForm.brickCollisionWithoutBreak_Particles;
                    if(breakWithoutBreakParticules != null)
                    {
                        Instantiate(breakWithoutBreakParticules, _transform.position, _transform.rotation);
                    }
                }
            }
        }
        else {
            Debug.LogWarning("shoud not be in other state than normal on collision");
        }
    }
    #endregion

    #region Variables
    [Header("Break and Respawn")]
    public GameObject brickBreak_Particles = null;
    /// <summary>
    /// Fallback respawn particles, used with the threshold below whenever the current form has
    /// none.
    /// </summary>
    public GameObject brickRespawn_Particles = null;
    /// <summary>
    /// Bounds applied to the accumulated respawn time to give each inactive countdown, in seconds.
    /// </summary>
    public float respawnTime_Min = 0f;
    public float respawnTime_Max = 60f;
    protected float respawnTime = 0f; // Accumulation of incrementations not erased on respawn
    protected int numberOfCollisionDone = 0;


    [Header("Brick Forms")]
    public int initialBrickFormIndex = 0;
    public int[] additionnalInitialBrickFormIndex;
    private int _currentBrickFormIndex = 0;
    public Brick_Form[] brickForms = null;
    /// <summary>
    /// Remaining inactive time at which the fallback respawn particles spawn.
    /// </summary>
    public float brickRespawnParticles_PreSpawnRemainingTime = 0.75f;

    /// <summary>
    /// Seconds left before a hidden brick reappears.
    /// </summary>
    protected float remainingTimeInactive = 0;
    /// <summary>
    /// Set by the brickState setter from the shown form, and cleared when the timed change fires.
    /// </summary>
    protected bool formChangePlanned = false;
    /// <summary>
    /// Seconds left before the shown form switches.
    /// </summary>
    protected float remainingTimeBeforeChange = 0;

    public enum BrickState {
        INACTIVE,
        NORMAL
    }
    #endregion
}
