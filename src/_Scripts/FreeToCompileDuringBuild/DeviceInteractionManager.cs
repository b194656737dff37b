/*
 * Provides static touch-input helpers. The cursor position is the first touch, or the last one
 * seen. Raycasts from the main camera are cached per frame, taps are classified by tapCount, and
 * there are pinch zoom and screen-rectangle tests. Awake must run before any raycast or world
 * conversion, because those use mainCamera. Update resets the cache flags each frame, so cached
 * rays and tap results are reused until this component's next Update.
 */
using UnityEngine;

public class DeviceInteractionManager : MonoBehaviour
{
    private static Camera mainCamera;
    private static RaycastHit cursorRaycastHit;
    /// <summary>
    /// These flags are per-frame caches: Update sets them to true, and the first query after that
    /// recomputes and clears them.
    /// </summary>
    private static bool needRecastRay = true;

    private static RaycastHit[] cursorRaycastHitsX;
    private static bool needRecastRayX = true;

    void Awake()
    {
        mainCamera = Camera.main;
    }

    void Update()
    {
        needRecastRay = true;
        needRecastRayX = true;
        needToCheckClic = true;
        needToCheckDoubleClic = true;
    }

    public static RaycastHit GetCursorRaycastHit()
    {
        if (needRecastRay)
        {
            Physics.Raycast(mainCamera.ScreenPointToRay(GetCursorPosition()), out cursorRaycastHit);
            needRecastRay = false;
        }

        return cursorRaycastHit;
    }

    public static RaycastHit GetCursorRaycastHit(float distance)
    {
        // An infinite distance goes to the cached path; finite distances cast a fresh, uncached
        // ray on every call.
        if (distance == Mathf.Infinity)
            return GetCursorRaycastHit();

        RaycastHit hit;
        Physics.Raycast(mainCamera.ScreenPointToRay(GetCursorPosition()), out hit, distance);

        return hit;
    }

    public static RaycastHit[] GetCursorRaycastHitsX()
    {
        if (needRecastRayX)
        {
            cursorRaycastHitsX = Physics.RaycastAll(mainCamera.ScreenPointToRay(GetCursorPosition()));
            needRecastRayX = false;
        }

        return cursorRaycastHitsX;
    }

    public static RaycastHit[] GetCursorRaycastHitsX(float distance)
    {
        if (distance == Mathf.Infinity)
            return GetCursorRaycastHitsX();

        return Physics.RaycastAll(mainCamera.ScreenPointToRay(GetCursorPosition()), distance);
    }

    public static bool OnCursorOver(GameObject gameObjectWithCollider)
    {
        return OnCursorOver(gameObjectWithCollider, Mathf.Infinity);
    }

    public static bool OnCursorOver(GameObject gameObjectWithCollider, float distance)
    {
        // The test needs exactly one active finger, or a touch that ended this frame with a tap
        // count. The second case covers the release frame, which FingerTouch no longer counts.
        if (FingerTouch() == 1 || TapTap() > 0)
        {
            RaycastHit hit = GetCursorRaycastHit(distance);

            if (hit.collider != null && hit.collider.gameObject == gameObjectWithCollider)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    public static bool OnCursorOverX(GameObject gameObjectWithCollider)
    {
        return OnCursorOverX(gameObjectWithCollider, Mathf.Infinity);
    }

    public static bool OnCursorOverX(GameObject gameObjectWithCollider, float distance)
    {
        // Unlike OnCursorOver, this needs one active finger with no tap fallback. It checks every
        // hit along the ray, so objects behind others also match.
        if (FingerTouch() == 1)
        {
            RaycastHit[] hits = GetCursorRaycastHitsX(distance);

            for (int i = 0; i < hits.Length; i++)
            {
                if (hits[i].collider != null && hits[i].collider.gameObject == gameObjectWithCollider)
                {
                    return true;
                }
            }
            return false;
        }
        else
        {
            return false;
        }
    }

    private static Vector2 lastCursorPosition = new Vector2(0, 0);
    public static Vector2 GetCursorPosition()
    {
		// When no finger is active, the last known position is kept, so queries after release use
		// where touch 0 was last seen.
		if (FingerTouch() > 0)
		{
			lastCursorPosition = GetFingerPosition(0);
		}
		return lastCursorPosition;
	}

    private static bool clicked = false;
    private static bool needToCheckClic = true;
    private static bool resultClic = false;
    private static bool doubleClicked = false;
    private static bool needToCheckDoubleClic = true;
    private static bool resultDoubleClic = false;
    private static GameObject objectBeingClicked = null;
    private static float lastTimeClicked = 0f;
    public static bool ActionSimpleClicOnSameObject()
    {
        if (needToCheckClic)
        {
            // This is true when the first touch that ended this frame reports tapCount 1, and the
            // result is cached until the next Update.
            resultClic = (TapTap() == 1);
            needToCheckClic = false;
        }

        return resultClic;
    }

    public static bool ActionDoubleClicOnSameObject()
    {
        if (needToCheckDoubleClic)
        {
            resultDoubleClic = (TapTap() == 2);
            needToCheckDoubleClic = false;
        }

        return resultDoubleClic;
    }

    public static bool BeginClic()
    {
        return (FingerTouch() == 1 && Input.GetTouch(0).phase == TouchPhase.Began);
    }

    public static bool HoldClic()
    {
        return (FingerTouch() == 1 && (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(0).phase == TouchPhase.Stationary));
    }

    public static bool EndClic()
    {
        // This is true whenever the active finger count is not exactly one, including no touches
        // or two fingers. The phase of touch 0 is read only when one finger is active.
        return (FingerTouch() != 1 || Input.GetTouch(0).phase == TouchPhase.Ended ||
                                      Input.GetTouch(0).phase == TouchPhase.Canceled);
    }

    public static float timeForDoubleClic = 0.5f;


    public static float pinchMultiplier = 0.5f;
    public static float GetZoom()
    {
        float zoom = 0;

		if(FingerTouch() == 2)
		{
			// Zoom is the finger distance after adding each delta minus the current distance. With
			// fingers at (0,0) and (100,0) and deltas (-10,0) and (10,0): 120 - 100 = 20, times
			// 0.5 gives 10. Spreading the fingers gives a positive value.
			zoom = (GetFingerPosition(0) + GetFingerDeltaPosition(0) - GetFingerPosition(1) - GetFingerDeltaPosition(1)).magnitude - (GetFingerPosition(0) - GetFingerPosition(1)).magnitude;
			zoom *= pinchMultiplier;
		}

        return zoom;
    }


    /// <summary>
    /// Corner order is normalized, so xMin 5 with xMax 1 gives x = 1 and width 4.
    /// </summary>
    public static Rect CreateButtonRectangle (float xMin, float xMax, float yMin, float yMax)
    {
        if (xMin > xMax)
        {
            float tmp = xMin;
            xMin = xMax;
            xMax = tmp;
        }

        if (yMin > yMax)
        {
            float tmp = yMin;
            yMin = yMax;
            yMax = tmp;
        }
        return new Rect (xMin, yMin, xMax - xMin, yMax - yMin);
    }

    public static Rect Vector4ToRect_LTWH(Vector4 coord)
    {
        float xMin = coord[0];
        float yMin = coord[1];

        float width = coord[2];
        float height = coord[3];

        // A value with magnitude at most 1 is a fraction of the screen, so exactly 1 means the
        // full size, not one pixel. A negative x or y counts back from the right or top edge. On
        // 800x600, (-0.25, 0.1, 0.2, 50) gives x 600, y 60, width 160, height 50.
        if (Mathf.Abs(xMin) <= 1)
            xMin *= Screen.width;

        if (Mathf.Abs(width) <= 1)
            width = Mathf.Abs(width) * Screen.width;

        if (Mathf.Abs(yMin) <= 1)
            yMin *= Screen.height;

        if (Mathf.Abs(height) <= 1)
            height = Mathf.Abs(height) * Screen.height;

        if (xMin < 0)
            xMin = Screen.width + xMin;

        if (yMin < 0)
            yMin = Screen.height + yMin;

        return new Rect(xMin, yMin, width, height);
    }

    public static bool InButtonZone (Rect buttonZone)
    {
        return InButtonZone(buttonZone, GetCursorPosition());
    }

    public static bool InButtonZone (Rect buttonZone, Vector2 cursorPosition)
    {
        // The rect's y is measured from the top, while the cursor's y is from the bottom, so y is
        // compared against Screen.height minus the rect bounds. On a screen 600 high, a rect
        // spanning y 0 to 100 accepts cursor y from 500 to 600, edges included.
        if   (
                cursorPosition.x < buttonZone.xMin ||
                cursorPosition.x > buttonZone.xMax ||
                cursorPosition.y > Screen.height - buttonZone.yMin ||
                cursorPosition.y < Screen.height - buttonZone.yMax
            )
            return false;
        else
            return true;
    }
		
	public static Vector3 ConvertMouseToWorldPosition (Vector2 position2D)
	{
		// The point is placed at the camera's near clip plane depth.
		return mainCamera.ScreenToWorldPoint (new Vector3 (position2D.x, position2D.y, mainCamera.nearClipPlane));
	}

    /// <summary>
    /// This returns the tapCount of the first touch that ended this frame, in touch order, or 0 if
    /// none ended.
    /// </summary>
    public static int TapTap()
    {
        for (int i = 0; i < Input.touchCount; ++i) {
            Touch touch = Input.touches[i];
            if (touch.phase == TouchPhase.Ended)
            {
                return touch.tapCount;
            }
        }
        return 0;
    }

    /// <summary>
    /// This counts touches that have not ended or been cancelled.
    /// </summary>
    public static int FingerTouch()
    {
        int count = 0;
        for (int i = 0; i < Input.touchCount; ++i)
        {
            Touch touch = Input.touches[i];
            if (!(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled))
            {
                count++;
            }
        }
        return count;
    }

	public static Vector2 GetFingerPosition(int index)
	{
		// Unlike GetFingerDeltaPosition, the index is not range-checked here.
		return Input.GetTouch(index).position;
	}

	public static Vector2 GetFingerDeltaPosition(int index)
	{
		if (index < Input.touchCount)
		{
			return Input.GetTouch(index).deltaPosition;
		}
		return Vector2.zero;
	}

	/// <summary>
	/// This returns the delta of the first touch still active, or zero if there is none.
	/// </summary>
	public static Vector2 GetFingerDeltaPosition()
	{
		for (int i = 0; i < Input.touchCount; ++i)
		{
			Touch touch = Input.touches[i];
			if (!(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled))
			{
				return touch.deltaPosition;
			}
		}

		return Vector2.zero;
	}
}
