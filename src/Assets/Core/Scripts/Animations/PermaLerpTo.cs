/*
 * Keeps the transform easing toward target local position, rotation and scale every frame, each
 * with its own flag and rate. Start copies the current pose into the targets, so nothing moves
 * until a target is changed. The rotation target is given as Euler angles and converted to a
 * quaternion only when it changes.
 */
using UnityEngine;

public class PermaLerpTo : MonoBehaviour_CustomBase
{
	public bool lerpLocalRotation = false;
	public bool lerpLocalScale = false;
	public bool lerpLocalPosition = true;

    #region Public Members
    public float lerpLocalRotationTo_Coef = 1.0f;

    public float lerpLocalPositionTo_Coef = 5.0f;

    public float lerpLocalScaleTo_Coef = 5.0f;

    public Vector3 lerpLocalEulerAnglesTo = Vector3.zero;

    public Vector3 lerpLocalPositionTo = Vector3.zero;

    public Vector3 lerpLocalScaleTo = Vector3.one;
    #endregion

    #region Private Members
    /// <summary>
    /// Cache of the last Euler target and its quaternion, so Quaternion.Euler runs only when
    /// lerpLocalEulerAnglesTo changes.
    /// </summary>
    protected Vector3 cached_lerpLocalEulerAnglesTo = Vector3.zero;
    protected Quaternion cached_lerpLocalRotationTo = Quaternion.identity;
    #endregion

    #region MonoBehaviour CallBacks

    // Use this for initialization
    public void Start()
	{
		// Seeds every target from the current pose, so enabling a flag later does not make the
		// object jump.
		SetCurrentToTo();
    }
	
	// Update is called once per frame
	public void Update()
	{
		if (lerpLocalPosition && _transform.localPosition != lerpLocalPositionTo)
		{
			// Eases by a fraction deltaTime·coef of the remaining gap. The inequality check skips
			// work once Unity's approximate Vector3 equality treats the values as equal.
			_transform.localPosition = Vector3.Lerp(_transform.localPosition, lerpLocalPositionTo, Time.deltaTime * lerpLocalPositionTo_Coef);
		}

        // The cache is refreshed even when lerpLocalRotation is off, so it is current whenever
        // rotation is turned on.
        if (lerpLocalEulerAnglesTo != cached_lerpLocalEulerAnglesTo)
        {
            cached_lerpLocalEulerAnglesTo = lerpLocalEulerAnglesTo;
            cached_lerpLocalRotationTo = Quaternion.Euler(cached_lerpLocalEulerAnglesTo);
        }

        if (lerpLocalRotation && _transform.localRotation != cached_lerpLocalRotationTo)
		{
			_transform.localRotation = Quaternion.Slerp(_transform.localRotation, cached_lerpLocalRotationTo, Time.deltaTime * lerpLocalRotationTo_Coef);
		}
		
		if (lerpLocalScale && _transform.localScale != lerpLocalScaleTo)
		{
			_transform.localScale = Vector3.Lerp(_transform.localScale, lerpLocalScaleTo, Time.deltaTime * lerpLocalScaleTo_Coef);
		}
    }
    #endregion

    #region Control Functions
    #region ContextMenu
    /// <summary>
    /// Also runs from the component context menu; it sets all three targets at once.
    /// </summary>
    [ContextMenu("Set current to To")]
	protected void SetCurrentToTo()
	{
		lerpLocalPositionTo = _transform.localPosition;
		
		lerpLocalEulerAnglesTo = _transform.localEulerAngles;
		
		lerpLocalScaleTo = _transform.localScale;
	}
    #endregion
    #endregion
}
