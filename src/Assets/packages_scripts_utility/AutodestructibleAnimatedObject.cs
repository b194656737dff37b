/*
 * Pooled object that plays keyframed curves on a transform's local position, rotation and scale
 * and on a sprite's alpha, then returns itself to the pool or destroys itself. Init derives the
 * animation length from the curves. Activate applies the values at time 0 and sets running. Update
 * advances time until that length is reached, after which HasFinishedRunning ends the run.
 */
using UnityEngine;

public class AutodestructibleAnimatedObject : PoolableObject
{
	[System.Serializable]
	public class CustomAnimationCurve
	{
		/// <summary>
		/// When false, the curve is skipped for both evaluation and duration.
		/// </summary>
		public bool useCurve = false;
		public AnimationCurve animationCurve;
	}

	[System.Serializable]
	public class CustomVector3Animation
	{
		public CustomAnimationCurve curveX;
		public CustomAnimationCurve curveY;
		public CustomAnimationCurve curveZ;
		
		/// <summary>
		/// Overrides only the axes whose curve is enabled; the other components keep the values
		/// passed in, so a disabled axis keeps the transform's current value.
		/// </summary>
		public Vector3 Evaluate(Vector3 originalVector, float timeCursor)
		{	
			if(curveX.useCurve)
			{
				originalVector.x = curveX.animationCurve.Evaluate(timeCursor);
			}
			
			if(curveY.useCurve)
			{
				originalVector.y = curveY.animationCurve.Evaluate(timeCursor);
			}
			
			if(curveZ.useCurve)
			{
				originalVector.z = curveZ.animationCurve.Evaluate(timeCursor);
			}
			
			return originalVector;
		}
	}
	
	public Transform transformToAnimate;
	public CustomVector3Animation localPositionAnimation;
	public CustomVector3Animation localEulerAnglesAnimation;
	public CustomVector3Animation localScaleAnimation;
	
	
	public UIWidget spriteToAnimate;
	public SpriteRenderer spriteRendererToAnimate;
	public CustomAnimationCurve packedSpriteAlphaAnimation;
	
	/// <summary>
	/// Scales playback speed: a 2 s animation with multiplier 2 finishes after about 1 s of game
	/// time.
	/// </summary>
	public float animationSpeedMultiplier = 1f;
	private float animationAbscisse;
	private float animationDuration; 
	
	protected bool running;

	public override void Init(string __gameObjectReferencedName)
	{
		base.Init (__gameObjectReferencedName);
		running = false;
		
		// Duration is the largest last-key time among the used curves, floored at 0. It is fixed
		// here, so curves changed after Init do not alter it. With no usable curve it stays 0, and
		// the first Update finishes the run.
		animationDuration = Mathf.Max(0f,
			GetCustomAnimationCurveDuration(localPositionAnimation.curveX),
			GetCustomAnimationCurveDuration(localPositionAnimation.curveY),
			GetCustomAnimationCurveDuration(localPositionAnimation.curveZ),
			GetCustomAnimationCurveDuration(localEulerAnglesAnimation.curveX),
			GetCustomAnimationCurveDuration(localEulerAnglesAnimation.curveY),
			GetCustomAnimationCurveDuration(localEulerAnglesAnimation.curveZ),
			GetCustomAnimationCurveDuration(localScaleAnimation.curveX),
			GetCustomAnimationCurveDuration(localScaleAnimation.curveY),
			GetCustomAnimationCurveDuration(localScaleAnimation.curveZ),
			GetCustomAnimationCurveDuration(packedSpriteAlphaAnimation));
		  
	}
	
	public override void Activate()
	{
		base.Activate();
		
		StartRunning();
	}
	
	public override void Desactivate()
	{
		StopRunning();
		
		base.Desactivate();
	}
	
	public static float GetCustomAnimationCurveDuration(CustomAnimationCurve customAnimationCurve)
	{
		// A used curve needs at least two keys to count; a single-key curve adds 0 to the duration
		// even though it is still evaluated.
		if(customAnimationCurve.useCurve && customAnimationCurve.animationCurve.keys.Length >= 2)
		{
			return customAnimationCurve.animationCurve.keys[customAnimationCurve.animationCurve.keys.Length - 1].time;
		}
		return 0f;
	}
	
	protected void StartRunning()
	{
		// The running guard keeps a second Activate from restarting an animation already in
		// progress.
		if(!running)
		{		
			animationAbscisse = 0f;
			
			if(transformToAnimate != null)
			{
				transformToAnimate.localPosition = localPositionAnimation.Evaluate(transformToAnimate.localPosition, animationAbscisse);
				transformToAnimate.localEulerAngles = localEulerAnglesAnimation.Evaluate(transformToAnimate.localEulerAngles, animationAbscisse);
				transformToAnimate.localScale = localScaleAnimation.Evaluate(transformToAnimate.localScale, animationAbscisse);
			}
			
			if(spriteToAnimate != null && packedSpriteAlphaAnimation.useCurve)
			{
				// Only alpha changes; the RGB channels are copied from the current color.
				spriteToAnimate.color = new Color(spriteToAnimate.color.r, spriteToAnimate.color.g, spriteToAnimate.color.b, packedSpriteAlphaAnimation.animationCurve.Evaluate(animationAbscisse));
			}
			
			if(spriteRendererToAnimate != null && packedSpriteAlphaAnimation.useCurve)
			{
				spriteRendererToAnimate.color = new Color(spriteRendererToAnimate.color.r, spriteRendererToAnimate.color.g, spriteRendererToAnimate.color.b, packedSpriteAlphaAnimation.animationCurve.Evaluate(animationAbscisse));
			}
			
			running = true;
		} 
	}
	
	protected void HasFinishedRunning()
	{
		StopRunning();
		
		// Without a pool manager, it deactivates itself, which also clears running, and then
		// destroys its GameObject.
		if(GameObjectPoolManager.manager != null)
		{
			GameObjectPoolManager.manager.DestroyGameObject(_gameObject);
		}
		else
		{
			Debug.Log("GameObjectPoolManager not found : destroying the object.");	
			Desactivate();
			Destroy(_gameObject);
		}
	}
	
	
	protected void StopRunning()
	{	
		if(running)
		{	
			running = false;
		}
	}
	
	protected void Update()
	{
		if(running)
		{
			// Time advances before evaluation, so the last frame can sample slightly past the
			// duration; the frame after that calls HasFinishedRunning.
			if(animationAbscisse < animationDuration)
			{
				animationAbscisse += Time.deltaTime * animationSpeedMultiplier;
				
				if(transformToAnimate != null)
				{
					transformToAnimate.localPosition = localPositionAnimation.Evaluate(transformToAnimate.localPosition, animationAbscisse);
					transformToAnimate.localEulerAngles = localEulerAnglesAnimation.Evaluate(transformToAnimate.localEulerAngles, animationAbscisse);
					transformToAnimate.localScale = localScaleAnimation.Evaluate(transformToAnimate.localScale, animationAbscisse);
				}
				
				if(spriteToAnimate != null && packedSpriteAlphaAnimation.useCurve)
				{
					spriteToAnimate.color = new Color(spriteToAnimate.color.r, spriteToAnimate.color.g, spriteToAnimate.color.b, packedSpriteAlphaAnimation.animationCurve.Evaluate(animationAbscisse));
				}
				
				if(spriteRendererToAnimate != null && packedSpriteAlphaAnimation.useCurve)
				{
					spriteRendererToAnimate.color = new Color(spriteRendererToAnimate.color.r, spriteRendererToAnimate.color.g, spriteRendererToAnimate.color.b, packedSpriteAlphaAnimation.animationCurve.Evaluate(animationAbscisse));
				}
			}
			else
			{
				HasFinishedRunning();
			}
		}
	}
}
