/*
 * Plays per-axis keyframed curves on a transform's local position, rotation and scale in a
 * coroutine. The coroutine is started and stopped by name. Awake measures the span of the enabled
 * curves. The coroutine samples them at a time cursor that advances by scaled frame time, and
 * wraps the cursor when looping. A non-looping run ends by destroying the component or its whole
 * GameObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimpleAnimationWithCurves : MonoBehaviour_CustomBase
{
    public bool destroyGameObjectAfterAnimation = false;

    public Transform transformToAnimate = null;

    public CustomVector3Animation localPositionAnimation;
    public CustomVector3Animation localEulerAnglesAnimation;
    public CustomVector3Animation localScaleAnimation;

	public float animationSpeedMultiplier = 1.0f;

    private float animationAbscisse = 0.0f;

    private float animationDuration = 0.0f;

    public bool loop = true;

    public bool playAnimationAtStart = true;

    #region MonoBehaviour CallBacks
    public void Awake()
    {
        Init();
    }

    public void Start()
    {
        if (playAnimationAtStart)
            PlayAnimationCurves();
    }
    #endregion

    public void Init()
    {
        // Takes the longest span among the enabled curves; zero when none qualify.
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
            );
    }

	public void PlayAnimationCurves()
	{
		// The coroutine is started by name so that StopAnimationCurves can stop it by the same
		// name.
		StartCoroutine("PlayAnimationCurves_Coroutine");
	}
	
	public void StopAnimationCurves()
	{
		StopCoroutine("PlayAnimationCurves_Coroutine");
	}

    public void OnDestroy()
    {
        StopAnimationCurves();
    }


	/// <summary>
	/// Returns the span from the first key to the last key. For example, keys at 0.5 and 2 give
	/// 1.5. The cursor still starts at 0, so such a curve is sampled from time 0.
	/// </summary>
	public static float GetCustomAnimationCurveDuration(SimpleAnimationWithCurves.CustomAnimationCurve customAnimationCurve)
    {
        if (customAnimationCurve.useCurve && customAnimationCurve.animationCurve.keys.Length >= 2)
        {
            AnimationCurve animationCurve = customAnimationCurve.animationCurve;
            return
                animationCurve.keys[animationCurve.keys.Length - 1].time
                - animationCurve.keys[0].time
                ;
        }
        else
            return 0.0f;
    }

	/// <summary>
	/// Applies time-zero values first, then yields one frame before advancing, so the start pose is
	/// shown for a frame.
	/// </summary>
	protected IEnumerator PlayAnimationCurves_Coroutine()
	{
        animationAbscisse = 0;
        if (transformToAnimate != null)
        {
            transformToAnimate.localPosition = localPositionAnimation.Evaluate(transformToAnimate.localPosition, animationAbscisse);
            transformToAnimate.localEulerAngles = localEulerAnglesAnimation.Evaluate(transformToAnimate.localEulerAngles, animationAbscisse);
            transformToAnimate.localScale = localScaleAnimation.Evaluate(transformToAnimate.localScale, animationAbscisse);
        }

        yield return null;

        // With loop set, the condition is always true, so the coroutine runs until it is stopped
        // or the component is destroyed, and never reaches the destroy step.
        while (animationAbscisse < animationDuration || loop)
		{	
			// On fait avancer le temps :
			animationAbscisse += Time.deltaTime * animationSpeedMultiplier;
            // Wraps the cursor into 0..duration. For example, duration 2 and cursor 2.3 become
            // 0.3.
            if (loop)
                animationAbscisse = Mathf.Repeat(animationAbscisse, animationDuration);

            // On calcule la position sur la courbe : 
            if (transformToAnimate != null)
            {
                transformToAnimate.localPosition =      localPositionAnimation.Evaluate(transformToAnimate.localPosition, animationAbscisse);
                transformToAnimate.localEulerAngles =   localEulerAnglesAnimation.Evaluate(transformToAnimate.localEulerAngles, animationAbscisse);
                transformToAnimate.localScale =         localScaleAnimation.Evaluate(transformToAnimate.localScale, animationAbscisse);
            }

			// On attend la frame suivante
			yield return null;
		}

        // Destroying the GameObject removes every component on it. Otherwise only this component
        // goes, and the transform keeps its last sampled pose.
        if (destroyGameObjectAfterAnimation)
            Destroy(gameObject);
        else
            Destroy(this);
    }

	[Serializable]
    public class CustomVector3Animation
    {
        public CustomAnimationCurve curveX;
        public CustomAnimationCurve curveY;
        public CustomAnimationCurve curveZ;

        /// <summary>
        /// Axes with a disabled curve keep the incoming value, so other scripts can still drive
        /// them.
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

    [Serializable]
    public class CustomAnimationCurve
    {
        public bool useCurve = false;
        public AnimationCurve animationCurve = null;
    }
}
