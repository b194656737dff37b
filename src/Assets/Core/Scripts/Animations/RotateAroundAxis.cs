/*
 * Spins the transform about an axis at a set number of degrees per second, in local or world
 * space. SetRotation normalizes the axis and can clamp the speed; both a zero axis and a zero
 * speed leave the transform untouched.
 */
using UnityEngine;


public class RotateAroundAxis : MonoBehaviour_CustomBase
{
	public float degreesPerSecond;
	public Vector3 axis = Vector3.up;
    public bool rotateLocaly = true;
    public bool clampRotationSpeed = true;
    public float maxDegreesPerSecond = 360.0f;

    public void SetRotation(float rotationDegreesPerSecond, Vector3 rotationAxis)
    {
        if (rotationAxis != Vector3.zero)
        {
            // The limit is taken as an absolute value, so a negative maxDegreesPerSecond still
            // gives a symmetric range. For example, max 360 clamps -500 to -360.
            if (clampRotationSpeed)
                degreesPerSecond = Mathf.Clamp(rotationDegreesPerSecond, -Mathf.Abs(maxDegreesPerSecond), Mathf.Abs(maxDegreesPerSecond));
            else
                degreesPerSecond = rotationDegreesPerSecond;

            axis = rotationAxis.normalized;
        }
    }

    protected void Update()
	{
        // The angle per frame is deltaTime times speed, so the spin rate does not depend on frame
        // rate.
        if (axis != Vector3.zero && degreesPerSecond != 0)
		    _transform.Rotate(axis, Time.deltaTime * degreesPerSecond, rotateLocaly ? Space.Self : Space.World);
	}
}
