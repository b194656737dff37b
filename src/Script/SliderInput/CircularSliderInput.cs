/*
 * Turns drags around a world-space center into slider deltas. Each screen point is projected onto
 * the plane at the center's depth, and the signed angle swept between the old and new points is
 * measured. That angle then becomes an arc length scaled by the chosen radius. The same projection
 * decides whether a touch lies in the configured ring, and gives the angle at which drag direction
 * counts as positive.
 */
using UnityEngine;

public class CircularSliderInput : SliderInput {

	/// <summary>
	/// Selects which region around the center accepts touches and which radius scales the delta.
	/// </summary>
	public enum CircularInputType {
		INSIDE_OUTER_RADIUS,
		BETWEEN_INNER_AND_OUTER_RADIUSES,
		OUTSIDE_OUTER_RADIUS
	}

	[Range(0f, 100f)]
	public float 			innerRadius = 1f;
	[Range(0f, 100f)]
	public float 			outerRadius = 2f;
	public Camera			cameraUsedForInputs;
	public Transform 		centerOfInputCircle;
	public CircularInputType circularInputType;

	protected Camera		cameraUsed {
		get {
			return cameraUsedForInputs != null ? cameraUsedForInputs : Camera.main;
		}
	}

	public override float GetDeltaSliderValueForInputs(Vector2 position, Vector2 deltaPosition) {
		float result = 0f;

		// A finger that has not moved yields 0 without any projection work.
		if (deltaPosition != Vector2.zero) {
			Vector3 centerUsed = Vector3.zero;

			if (centerOfInputCircle != null) {
				centerUsed = centerOfInputCircle.position;
			} else {
				centerUsed = Vector3.zero;
			}
			// Screen-pixel length of one world unit along camera right at the center, used to
			// bring the angle into pixel-like units.
			float distanceBetweenScreenPixelSimulation = Vector3.Distance (cameraUsed.WorldToScreenPoint (centerUsed), cameraUsed.WorldToScreenPoint (centerUsed + cameraUsed.transform.TransformDirection (Vector3.right)));

			float 	depthOfScreenUsed = cameraUsed.WorldToScreenPoint (centerUsed).z;
			Vector3 oldPositionWS = cameraUsed.ScreenToWorldPoint (new Vector3 (position.x - deltaPosition.x, position.y - deltaPosition.y, depthOfScreenUsed));
			Vector3 newPositionWS = cameraUsed.ScreenToWorldPoint (new Vector3 (position.x, position.y, depthOfScreenUsed));
			// How the cross product lines up with camera forward gives +1 or -1, which fixes the
			// turning direction.
			float 	signRot 	  = Mathf.Sign (Vector3.Dot (cameraUsed.transform.TransformDirection (Vector3.forward), Vector3.Cross (oldPositionWS - centerUsed, newPositionWS - centerUsed)));

			float 	angleInDegs   = signRot * Vector3.Angle (centerUsed - oldPositionWS, centerUsed - newPositionWS);
			// Example: 10 degrees with a scale of 50 pixels gives about 0.1745 × 50 ≈ 8.73;
			// INSIDE_OUTER_RADIUS with outerRadius 2 then returns about 17.45.
			float 	angleInRads   = angleInDegs * Mathf.Deg2Rad * distanceBetweenScreenPixelSimulation;

			float 	deltaInput = 0f;
			switch (circularInputType) {
				case CircularInputType.INSIDE_OUTER_RADIUS :
					deltaInput = angleInRads * outerRadius;
					break;
				case CircularInputType.BETWEEN_INNER_AND_OUTER_RADIUSES :
					// Uses the mean radius: radii of 1 and 2 give 1.5.
					deltaInput = angleInRads * (innerRadius + outerRadius) * 0.5f;
					break;
				case CircularInputType.OUTSIDE_OUTER_RADIUS :
					deltaInput = angleInRads * outerRadius;
					break;
				default :
					deltaInput = 0f;
					break;
			}
			
			result = deltaInput;
		}

		return result;
	}

	public override bool IsInInputZone(Vector2 position)
	{
		Vector3 centerUsed = Vector3.zero;
		
		if (centerOfInputCircle != null) {
			centerUsed = centerOfInputCircle.position;
		} else {
			centerUsed = Vector3.zero;
		}
		
		float 	depthOfScreenUsed = cameraUsed.WorldToScreenPoint (centerUsed).z;
		Vector3 positionWS 		  = cameraUsed.ScreenToWorldPoint (new Vector3 (position.x, position.y, depthOfScreenUsed));
		
		// Squared distance is compared with squared radii, which avoids a square root.
		float	sqrMagnitude 	  = Vector3.SqrMagnitude (centerUsed - positionWS);
		
		bool result = false;
		
		switch (circularInputType) {
			case CircularInputType.INSIDE_OUTER_RADIUS :
				result = sqrMagnitude <= outerRadius * outerRadius;
				break;
			case CircularInputType.BETWEEN_INNER_AND_OUTER_RADIUSES :
				result = innerRadius * innerRadius <= sqrMagnitude && sqrMagnitude <= outerRadius * outerRadius;
				break;
			case CircularInputType.OUTSIDE_OUTER_RADIUS :
				result = sqrMagnitude >= outerRadius * outerRadius;
				break;
			default :
				result = false;
				break;
		}

		return result;
	}

	public override float GetInputAngleForPositiveDelta(Vector2 position)
	{
		Vector3 centerUsed = Vector3.zero;
		
		if (centerOfInputCircle != null) {
			centerUsed = centerOfInputCircle.position;
		} else {
			centerUsed = Vector3.zero;
		}
		
		float 	depthOfScreenUsed = cameraUsed.WorldToScreenPoint (centerUsed).z;
		Vector3 reference		  = cameraUsed.transform.TransformDirection (Vector3.right);
		Vector3 positionWS 		  = cameraUsed.ScreenToWorldPoint (new Vector3 (position.x, position.y, depthOfScreenUsed));
		
		float 	signRot 		  = Mathf.Sign (Vector3.Dot (cameraUsed.transform.TransformDirection (Vector3.forward), Vector3.Cross (reference, positionWS - centerUsed)));
		
		float 	angleInDegs		  = signRot * Vector3.Angle (reference, positionWS - centerUsed);

		// Signed angle from camera right to the touch, offset by 90: a touch straight along camera
		// right returns 90.
		return angleInDegs + 90f;
	}
}
