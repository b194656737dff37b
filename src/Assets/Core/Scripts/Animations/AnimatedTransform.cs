/*
 * Plays keyframed curves on a transform's local position, rotation and scale, and on the alpha of
 * a UIWidget or SpriteRenderer. Awake calls Init, which measures the run length from the curves.
 * StartRunning then applies the values at time zero and arms the run. Update advances a shared
 * time cursor by scaled frame time and re-evaluates every enabled curve until the cursor passes
 * that length. At the end the cursor either wraps to zero, or the run stops and the component may
 * remove itself.
 */
using System;
using UnityEngine;

public class AnimatedTransform : PoolableObject
{
    public Transform transformToAnimate = null;

    public CustomVector3Animation localPositionAnimation;
    public CustomVector3Animation localEulerAnglesAnimation;
    public CustomVector3Animation localScaleAnimation;

    public UIWidget spriteToAnimate = null;

    public SpriteRenderer spriteRendererToAnimate = null;

    public CustomAnimationCurve packedSpriteAlphaAnimation;

    public float animationSpeedMultiplier = 1.0f;

    /// <summary>
    /// Time cursor on the curves, in curve time units; it advances by Time.deltaTime times
    /// animationSpeedMultiplier each frame.
    /// </summary>
    private float animationAbscisse = 0.0f;

    /// <summary>
    /// Largest end-key time among the enabled curves, set by Init; zero when no enabled curve has
    /// at least two keys.
    /// </summary>
    private float animationDuration = 0.0f;

    public bool runAtStart = true;

    public bool destroyAfterRunEnd = true;

    public bool loop = false;

    /// <summary>
    /// Guards StartRunning against restarting a run in progress and gates all work in Update.
    /// </summary>
    protected bool running = false;
    #region MonoBehaviour CallBacks

    public void Awake()
    {
        Init();
    }

    public void Start()
    {
        if (runAtStart)
            StartRunning();
    }
    #endregion

    /// <summary>
    /// Uses the largest end time so the run lasts until the longest enabled curve finishes. For
    /// example, a position X curve ending at 1.5 and an alpha curve ending at 2 give a duration of
    /// 2. The leading 0 keeps the result at zero when nothing is enabled, and then the first Update
    /// ends the run at once.
    /// </summary>
    public void Init()
    {
        running = false;
        animationDuration = Mathf.Max(
            0
            , GetCustomAnimationCurveDuration(localPositionAnimation.curveX)
            , GetCustomAnimationCurveDuration(localPositionAnimation.curveY)
            , GetCustomAnimationCurveDuration(localPositionAnimation.curveZ)
            , GetCustomAnimationCurveDuration(localEulerAnglesAnimation.curveX)
            , GetCustomAnimationCurveDuration(localEulerAnglesAnimation.curveY)
            , GetCustomAnimationCurveDuration(localEulerAnglesAnimation.curveZ)
            , GetCustomAnimationCurveDuration(localScaleAnimation.curveX)
            , GetCustomAnimationCurveDuration(localScaleAnimation.curveY)
            , GetCustomAnimationCurveDuration(localScaleAnimation.curveZ)
            , GetCustomAnimationCurveDuration(packedSpriteAlphaAnimation)
            );

    }

    /// <summary>
    /// Returns the time of the last key, not the span from the first key, so a curve whose keys run
    /// from 0.5 to 2 counts as 2. A disabled curve or one with fewer than two keys counts as 0.
    /// </summary>
    public static float GetCustomAnimationCurveDuration(AnimatedTransform.CustomAnimationCurve customAnimationCurve)
    {
        if (customAnimationCurve.useCurve && customAnimationCurve.animationCurve.keys.Length >= 2)
        {
            AnimationCurve animationCurve = customAnimationCurve.animationCurve;
            return
                animationCurve.keys[animationCurve.keys.Length - 1].time
                ;
        }
        else
            return 0.0f;
    }

    /// <summary>
    /// Applies the curve values at time zero right away, so the object shows its starting pose
    /// before the first Update tick. The running check means a second call during a run is ignored
    /// and does not rewind it.
    /// </summary>
    protected void StartRunning()
    {
        if (!running)
        {
            animationAbscisse = 0;

            if (transformToAnimate != null)
            {
                transformToAnimate.localPosition = localPositionAnimation.Evaluate(transformToAnimate.localPosition, animationAbscisse);
                transformToAnimate.localEulerAngles = localEulerAnglesAnimation.Evaluate(transformToAnimate.localEulerAngles, animationAbscisse);
                transformToAnimate.localScale = localScaleAnimation.Evaluate(transformToAnimate.localScale, animationAbscisse);
            }

            if (spriteToAnimate != null && packedSpriteAlphaAnimation.useCurve)
            {
                Color spriteColor = spriteToAnimate.color;
                // Only alpha comes from the curve; red, green and blue keep their current values.
                spriteToAnimate.color = new Color(spriteColor.r, spriteColor.g, spriteColor.b, packedSpriteAlphaAnimation.animationCurve.Evaluate(animationAbscisse));
            }

            if (spriteRendererToAnimate != null && packedSpriteAlphaAnimation.useCurve)
            {
                Color spriteColor = spriteRendererToAnimate.color;
                spriteRendererToAnimate.color = new Color(spriteColor.r, spriteColor.g, spriteColor.b, packedSpriteAlphaAnimation.animationCurve.Evaluate(animationAbscisse));
            }

            running = true;
        }
    }

    /// <summary>
    /// With loop set, the cursor snaps back to zero and the next frame starts a new pass. No values
    /// are evaluated on the frame that wraps.
    /// </summary>
    protected void HasFinishedRunning()
    {
        if (loop)
        {
            animationAbscisse = 0;
        }
        else
        {
            StopRunning();
        }
    }

    /// <summary>
    /// The Destroy call removes only this component, not the GameObject. It happens whether or not
    /// a run was in progress.
    /// </summary>
    protected void StopRunning()
    {
        if (running)
        {
            running = false;
        }

        if (destroyAfterRunEnd)
            Destroy(this);
    }

    #region MonoBehaviour CallBacks

    protected void Update()
    {
        if (running)
        {
            // The cursor is advanced before the curves are evaluated, so the last animated frame
            // can sample slightly past the duration. The finish handling runs on the following
            // frame.
            if (animationAbscisse < animationDuration)
            {
                // On fait avancer le temps :
                animationAbscisse += Time.deltaTime * animationSpeedMultiplier;

                // On calcule la position sur la courbe : 
                if (transformToAnimate != null)
                {
                    transformToAnimate.localPosition = localPositionAnimation.Evaluate(transformToAnimate.localPosition, animationAbscisse);
                    transformToAnimate.localEulerAngles = localEulerAnglesAnimation.Evaluate(transformToAnimate.localEulerAngles, animationAbscisse);
                    transformToAnimate.localScale = localScaleAnimation.Evaluate(transformToAnimate.localScale, animationAbscisse);
                }


                if (spriteToAnimate != null && packedSpriteAlphaAnimation.useCurve)
                {
                    Color spriteColor = spriteToAnimate.color;
                    spriteToAnimate.color = new Color(spriteColor.r, spriteColor.g, spriteColor.b, packedSpriteAlphaAnimation.animationCurve.Evaluate(animationAbscisse));
                }

                if (spriteRendererToAnimate != null && packedSpriteAlphaAnimation.useCurve)
                {
                    Color spriteColor = spriteRendererToAnimate.color;
                    spriteRendererToAnimate.color = new Color(spriteColor.r, spriteColor.g, spriteColor.b, packedSpriteAlphaAnimation.animationCurve.Evaluate(animationAbscisse));
                }
            }
            else
            {
                HasFinishedRunning();
            }
        }
    }
    #endregion

    /// <summary>
    /// Groups one optional curve per axis, so each component of a Vector3 can be driven or left
    /// alone.
    /// </summary>
    [Serializable]
    public class CustomVector3Animation
    {
        public CustomAnimationCurve curveX;
        public CustomAnimationCurve curveY;
        public CustomAnimationCurve curveZ;

        /// <summary>
        /// Axes whose curve is disabled keep the value passed in. For example, with only curveY
        /// enabled, a position of (3, 0, 5) keeps x = 3 and z = 5.
        /// </summary>
        public Vector3 Evaluate(Vector3 originalVector, float timeCursor)
        {
            if (curveX.useCurve)
                originalVector.x = curveX.animationCurve.Evaluate(timeCursor);

            if (curveY.useCurve)
                originalVector.y = curveY.animationCurve.Evaluate(timeCursor);

            if (curveZ.useCurve)
                originalVector.z = curveZ.animationCurve.Evaluate(timeCursor);

            return originalVector;
        }
    }

    /// <summary>
    /// When useCurve is false, the curve is never read, so animationCurve may be left null.
    /// </summary>
    [Serializable]
    public class CustomAnimationCurve
    {
        public bool useCurve = false;
        public AnimationCurve animationCurve = null;
    }
}
