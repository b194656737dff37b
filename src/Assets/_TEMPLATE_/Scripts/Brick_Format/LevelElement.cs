/*
 * Base for a non-brick level element. Init stores the BricksManager. The virtual defaults never
 * disappear, always collide, do nothing on a hit and report the radius field, which is 0.4 unless
 * set otherwise.
 */
using UnityEngine;

// WARNING : element bindé au path par défaut, de la couche actuelle
public class LevelElement : MonoBehaviour_CustomBase, IGlobalBrickGameElement {
    protected BricksManager bricksManager;

    public float collisionRadiusApproximation = 0.4f;

    public virtual void Init(BricksManager bm) {
        bricksManager = bm;
    }

    public virtual bool CanDisappear() {
        return false;
    }

    public virtual bool HasDisappeared() {
        return false;
    }

    public virtual bool CanCollide() {
        return true;
    }

    public virtual void HasCollided(Ball_Base collidingBall = null) {

    }

    public virtual float GetCollisionRadiusApproximation() {
        return collisionRadiusApproximation;
    }
}
