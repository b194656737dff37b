/*
 * Polls touches once per frame and follows one finger by its fingerId from the moment it lands in
 * the subclass's input zone. It stores the position, time step and slider delta for callers to
 * read. Subclasses supply the zone test and the delta calculation; this base accepts no zone, so
 * on its own it never takes input.
 */
using UnityEngine;

public class SliderInput : MonoBehaviour {
	
	public bool 	relyOnInputTouchValue;

	public bool 	hasInput {
		get;
		protected set;
	}

	public bool 	isFirstFrameOfInput {
		get;
		protected set;
	}

	public bool		isLastFrameOfInput {
		get;
		protected set;
	}

	public float 	deltaTime {
		get;
		protected set;
	}
	
	public float 	deltaSliderValue {
		get;
		protected set;
	}
	
	public Vector2 	cursorPosition {
		get;
		protected set;
	}

	protected Vector2 	lastCursorPosition;
	/// <summary>
	/// The starting values of -1 and -100 make sure the first UpdateDeltaInputs call always runs.
	/// </summary>
	protected int 		lastFrameUsed = -1;
	protected float		lastInputTime;
	protected float 	lastTimeUsed = -100f;
	protected int		touchIndex = -1;
	protected int		touchFingerId;

	public void UpdateDeltaInputs()
	{
		// Repeated calls within the same frame reuse the stored values.
		if (Time.frameCount != lastFrameUsed || Time.time != lastTimeUsed) {
			lastTimeUsed = Time.time;
			lastFrameUsed = Time.frameCount;

			bool 	savedHasInput = hasInput;
			hasInput = false;

			if (Input.touchCount > 0) {
				if (touchIndex >= 0) {
					// Touch indices shift as other fingers lift, so the tracked finger is found
					// again by its id. FindIndex returns -1 when the finger is gone, which lets
					// the loop pick a new touch.
					touchIndex = System.Array.FindIndex (Input.touches, t => t.fingerId == touchFingerId);
				}
				for(int i = 0; (touchIndex < 0) && i < Input.touchCount; i++)
				{
					if(IsInInputZone (Input.touches [i].position))
					{
						touchIndex = i;
						touchFingerId = Input.touches [i].fingerId;
					}
				}
			} else
			{
				touchIndex = -1;
			}

			if (touchIndex >= 0) {
				if (Input.touches [touchIndex].phase == TouchPhase.Ended ||
				    Input.touches [touchIndex].phase == TouchPhase.Canceled)
				{
					touchIndex = -1;
				} else
				{
					hasInput = true;

					cursorPosition = Input.touches [touchIndex].position;
					if(relyOnInputTouchValue)
					{
						deltaTime 			= Input.touches [touchIndex].deltaTime;
						deltaSliderValue 	= GetDeltaSliderValueForInputs(Input.touches [touchIndex].position, Input.touches [touchIndex].deltaPosition);
					} else
					{
						deltaTime 			= Time.deltaTime;
						// Without the touch's own delta, the difference from the previous frame's
						// cursor position is used.
						deltaSliderValue 	= GetDeltaSliderValueForInputs(cursorPosition, cursorPosition - lastCursorPosition);
					}
				}
			} else
			{
				touchIndex = -1;
			}

			lastCursorPosition = cursorPosition;

			isFirstFrameOfInput = !savedHasInput && hasInput;
			isLastFrameOfInput 	= savedHasInput && !hasInput;
			
			if(isFirstFrameOfInput)
			{
				// On the first frame lastCursorPosition is stale, so the delta is set to zero.
				deltaSliderValue = 0f;
			}

			if(isLastFrameOfInput)
			{

			}
		}
	}

	public virtual float GetDeltaSliderValueForInputs(Vector2 position, Vector2 deltaPosition) {
		return 0f;
	}

	public virtual bool IsInInputZone(Vector2 position) {
		return false;
	}

	public virtual float GetInputAngleForPositiveDelta(Vector2 position) {
		return 0f;
	}
}
