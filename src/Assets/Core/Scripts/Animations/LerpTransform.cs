/*
 * Places the transform at a point between two stored local poses. Assigning lerpValue clamps it to
 * 0..1 and immediately writes the interpolated position and/or rotation. Context-menu actions copy
 * the current pose into either end, or apply either end to the transform.
 */
using UnityEngine;

public class LerpTransform : MonoBehaviour_CustomBase
{
    public bool lerpPosition = true;
	public Vector3 position_From;
	public Vector3 position_To;

    public bool lerpRotation = true;
	public Quaternion rotation_From;
	public Quaternion rotation_To;
	
	[Range(0, 1)]
	private float _lerpValue = 0.0f;

    #region Public Properties

    /// <summary>
    /// The setter has a side effect: every assignment moves the transform. For example, 0.5 puts it
    /// halfway, and 1.7 is clamped to 1, the To pose.
    /// </summary>
    public float lerpValue
    {
		get
		{
			return _lerpValue;
		}

		set
		{
			_lerpValue = Mathf.Clamp01(value);

            if (lerpPosition)
			    _transform.localPosition = Vector3.Lerp(position_From, position_To, _lerpValue);

            if (lerpRotation)
			    _transform.localRotation = Quaternion.Slerp(rotation_From, rotation_To, _lerpValue);
		}
	}
    #endregion

    #region Control Functions
    #region ContextMenu
    /// <summary>
    /// Both save actions store position and rotation together, regardless of the lerpPosition and
    /// lerpRotation flags.
    /// </summary>
    [ContextMenu("Save current to From")]
	public void SaveCurrentToFrom()
	{
		position_From =  _transform.localPosition;
		rotation_From =  _transform.localRotation;
	}
	
	[ContextMenu("Save current to To")]
	public void SaveCurrentToTo()
	{
		position_To =  _transform.localPosition;
		rotation_To =  _transform.localRotation;
	}
	
	[ContextMenu("Load current to From")]
	public void LoadCurrentFromFrom()
	{
		// Applies the stored pose directly, without changing lerpValue.
		_transform.localPosition = position_From;
		_transform.localRotation = rotation_From;
	}
	
	[ContextMenu("Load current to To")]
	public void LoadCurrentFromTo()
	{
		_transform.localPosition = position_To;
		_transform.localRotation = rotation_To;
	}
    #endregion
    #endregion
}
