using UnityEngine;

/// <summary>
/// Holds the settings for one look a brick can take. These are its score, how its hits change
/// respawn delay and the next form index, an optional timed switch to another form, particle
/// overrides and whether it breaks. Brick_RespawnAfterTimeWithDifferentForm keeps several of these
/// as children, shows one at a time and reads these fields when the brick is hit or its timer runs
/// out. HasCollidedWithBall is an empty hook for subclasses. The brick calls it only when this form
/// breaks.
/// </summary>
public class Brick_Form : MonoBehaviour_CustomBase {

    [Range(0, 100)]
    [Header("Score")]
    public int scoreForHit = 1;

    [Header("Respawn")]
    public bool resetRespawnTime = false;
    public float respawnTimeIncreaseAmount = 5f;
    public int indexFormIncrementOnRespawn = 1;
    public int[] additionnalIndexIncrementsOnRespawn = null; // positive increments too
    /// <summary>
    /// Picks the step added to the brick's form index after a break. Random.Range(-1, n) returns an
    /// integer from -1 to n-1, so each of the n extra entries and the main increment is equally
    /// likely. Example: with extras {2, 3}, the main increment, 2 and 3 each have one chance in
    /// three. With no extras the main increment is always used.
    /// </summary>
    public int GetIndexIncrementForRespawnBasedFormChange() {
        if(additionnalIndexIncrementsOnRespawn
              != null
              && additionnalIndexIncrementsOnRespawn.Length > 0) {
            int i = Random.Range(-1, additionnalIndexIncrementsOnRespawn.Length); // max = (additionnalIndexIncrementsOnRespawn.Length - 1)
            if (i == -1) {
                return indexFormIncrementOnRespawn;
            }
            else {
                return additionnalIndexIncrementsOnRespawn[Mathf.Clamp(i, 0, additionnalIndexIncrementsOnRespawn.Length - 1)];
            }
        }
        else {
            return indexFormIncrementOnRespawn;
        }
    }

    [Header("Timed Form Change")]
    public bool automaticallyChangeFormAfterTime = false;
    public float changeFormTime = 5f;
    public int indexFormIncrementOnChangeForm = 1; // positive increments too
    public int[] additionnalIndexIncrementsOnChangeForm = null;
    /// <summary>
    /// Uses the same equal-chance draw as the respawn version, over the timed-change increment and
    /// its extras.
    /// </summary>
    public int GetIndexIncrementForTimeBasedFormChange() {
        if(additionnalIndexIncrementsOnChangeForm
              != null
              && additionnalIndexIncrementsOnChangeForm.Length > 0) {
            int i = Random.Range(-1, additionnalIndexIncrementsOnChangeForm.Length); // max = (additionnalIndexIncrementsOnChangeForm.Length - 1)
            if (i == -1) {
                return indexFormIncrementOnChangeForm;
            }
            else {
                return additionnalIndexIncrementsOnChangeForm[Mathf.Clamp(i, 0, additionnalIndexIncrementsOnChangeForm.Length - 1)];
            }
        }
        else {
            return indexFormIncrementOnChangeForm;
        }
    }

    [Header("Particles Override")]
    public GameObject brickBreak_Particles = null;
    public GameObject brickCollisionWithoutBreak_Particles = null;
    public GameObject brickRespawn_Particles = null;
    /// <summary>
    /// The form's respawn particles appear when this many seconds of inactivity remain.
    /// </summary>
    public float brickRespawnParticles_PreSpawnRemainingTime = 0.75f;

    /// <summary>
    /// When false, a hit only plays the non-break particles, and the brick stays shown in the same
    /// form.
    /// </summary>
    public bool canBreak = true;

    public virtual void HasCollidedWithBall(Ball_Base collidingBall, IBallAndBrickGameManager ballAndBrickGameManager) {
        
    }
}
