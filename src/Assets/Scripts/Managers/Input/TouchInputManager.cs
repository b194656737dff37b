/*
 * Polls Unity's touch input and exposes it as a single-touch cursor and a two-finger pair. Each
 * has held, first-frame and last-frame flags, plus the time and positions where the press began.
 * Callers use UpdateInputs, which runs UpdateSingleInput then UpdateDoubleInput at most once per
 * frame, so several callers read the same state. The instance persists across scenes and is
 * created on first access unless the application is quitting.
 */
using UnityEngine;

public class TouchInputManager : MonoBehaviour_CustomBase
{
	protected static bool isShuttingDown = false;

	private static TouchInputManager _manager = null;
	public static TouchInputManager manager {
		get {

			// After OnApplicationQuit has run no object is created and the getter may return null.
			// Otherwise AddComponent runs Awake, which assigns _manager before the return.
			if (_manager == null && !isShuttingDown)
			{
				GameObject singletonObject = new GameObject("TouchInputManager (AutoInstantiated)");
				singletonObject.AddComponent<TouchInputManager>();
			}
			
			return _manager;
		}
		
		private set
		{
			_manager = value;
		}
	}
	
	public void Awake()
	{
		if (!_manager) {
			manager = this;

			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(this);
			return;
		}
	}

	protected void OnApplicationQuit()
	{
		isShuttingDown = true;
	}

	public void UpdateInputs()
	{
		// Checking both frame count and time skips repeat calls within a frame; a second pass
		// would otherwise clear the first-frame and last-frame flags set by the first.
		if (Time.frameCount!=lastFrameUsed || Time.time!=lastTimeUsed)
		{
			lastTimeUsed = Time.time;
			lastFrameUsed = Time.frameCount;

			UpdateSingleInput();
			UpdateDoubleInput();
		}
	}

	protected Vector2 lastCursorPosition;

	public bool hasInput { get; protected set; }
	public bool isFirstFrameOfInput { get; protected set; }
	public bool isLastFrameOfInput { get; protected set; }
	public float deltaTime { get; protected set; }
	public Vector2 cursorPosition { get; protected set; }
	public float lastInputStartTime { get; protected set; }
	public Vector2 lastInputStartPosition { get; protected set; }

	protected int lastFrameUsed = -1;
	protected float lastTimeUsed = -100;

	protected int touchIndex = -1;

	protected void UpdateSingleInput()
	{
		bool lastHasInput = hasInput;
		hasInput = false;


		// The loop assigns only while no touch is tracked and stops after its first pass, so a
		// newly tracked touch is always index 0.
		if (Input.touchCount>0)
		{
			for (int i=0; touchIndex<0 && i<Input.touchCount; ++i)
			{
				touchIndex = i;
			}
		}
		else
		{
			touchIndex = -1;
		}

		if (touchIndex>=0)
		{
			// An Ended or Canceled touch leaves hasInput false this frame, so isLastFrameOfInput
			// is raised on the frame the finger lifts.
			if (Input.touches[touchIndex].phase == TouchPhase.Ended || Input.touches[touchIndex].phase == TouchPhase.Canceled)
			{
				touchIndex = -1;
			}
			else
			{
				hasInput = true;
				cursorPosition = Input.touches[touchIndex].position;
				deltaTime = Time.deltaTime;
			}
		} 
		else
		{
			touchIndex = -1;
		}

		lastCursorPosition = cursorPosition;


		// Example: held last frame and lifted now gives isFirstFrameOfInput false and
		// isLastFrameOfInput true, while cursorPosition keeps the last held position.
		isFirstFrameOfInput = !lastHasInput && hasInput;
		isLastFrameOfInput = lastHasInput && !hasInput;



		if (isFirstFrameOfInput)
		{
			lastInputStartTime = Time.time;
			lastInputStartPosition = cursorPosition;
		}
	}

	public bool hasDoubleInput { get; protected set; }
	public bool isFirstFrameOfDoubleInput { get; protected set; }
	public bool isLastFrameOfDoubleInput { get; protected set; }
	public Vector2 cursorPosition_DoubleInput_FirstTouch { get; protected set; }
	public Vector2 cursorPosition_DoubleInput_SecondTouch { get; protected set; }
	public float lastDoubleInputStartTime { get; protected set; }
	public Vector2 lastDoubleInputStartPosition_FirstTouch { get; protected set; }
	public Vector2 lastDoubleInputStartPosition_SecondTouch { get; protected set; }

	protected int touchDoubleIndex_First = -1;
	protected int touchDoubleIndex_Second = -1;

	protected void UpdateDoubleInput()
	{
		
		
		
		bool lastHasDoubleInput = hasDoubleInput;
		hasDoubleInput = false;
		
		
		if (Input.touchCount>1)
		{
			// Both indices are always reset together, so this fills them as 0 and 1 in its first
			// two passes.
			for (int i=0; (touchDoubleIndex_First<0 || touchDoubleIndex_Second<0) && i<Input.touchCount; ++i)
			{
				if (touchDoubleIndex_First<0)
				{
					touchDoubleIndex_First = i;
				}
				else if (touchDoubleIndex_Second<0)
				{
					touchDoubleIndex_Second = i;
				}

			}
		} 
		else
		{
			touchDoubleIndex_First = -1;
			touchDoubleIndex_Second = -1;
		}
		
		// Example: two fingers down in frame N set hasDoubleInput and isFirstFrameOfDoubleInput.
		// When one finger lifts, it is either reported Ended here or the count drops below two,
		// and that frame raises isLastFrameOfDoubleInput.
		if (touchDoubleIndex_First>=0 && touchDoubleIndex_Second>=0 && touchDoubleIndex_First!=touchDoubleIndex_Second)
		{
			if (Input.touches[touchDoubleIndex_First].phase == TouchPhase.Ended 		|| Input.touches[touchDoubleIndex_First].phase == TouchPhase.Canceled
			    || Input.touches[touchDoubleIndex_Second].phase == TouchPhase.Ended 	|| Input.touches[touchDoubleIndex_Second].phase == TouchPhase.Canceled)
			{
				touchDoubleIndex_First = -1;
				touchDoubleIndex_Second = -1;
			}
			else
			{
				hasDoubleInput = true;
				cursorPosition_DoubleInput_FirstTouch = Input.touches[touchDoubleIndex_First].position;
				cursorPosition_DoubleInput_SecondTouch = Input.touches[touchDoubleIndex_Second].position;
			}
		} 
		else
		{
			touchDoubleIndex_First = -1;
			touchDoubleIndex_Second = -1;
		}
		
		
		isFirstFrameOfDoubleInput = !lastHasDoubleInput && hasDoubleInput;
		isLastFrameOfDoubleInput = lastHasDoubleInput && !hasDoubleInput;
		
		
		
		if (isFirstFrameOfDoubleInput)
		{
			lastDoubleInputStartTime = Time.time;
			lastDoubleInputStartPosition_FirstTouch = cursorPosition_DoubleInput_FirstTouch;
			lastDoubleInputStartPosition_SecondTouch = cursorPosition_DoubleInput_SecondTouch;
		}
	}
}
