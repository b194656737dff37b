using UnityEngine;



/// <summary>
/// Arc segment. A value is the arc length from the arc start, and `radius` turns it into an angle.
/// </summary>
public class SmoothPath_CircularPathSegment : SmoothPath_PathSegment
{
	public Vector3				arcCenterLocalPosition ;
	public float				radius ;

	public Vector3				firstVectorOfLocalCoordinatesSystem ;
	public Vector3				secondVectorOfLocalCoordinatesSystem ;
	public float				orientationMultiplier ;

	public void Init( 	Vector3 _arcCenterLocalPosition,
						Vector3 _arcStartLocalPosition,
						Vector3 _arcEndLocalPosition )
	{
		// arc center
		arcCenterLocalPosition = _arcCenterLocalPosition ;

		// directions
		Vector3						startDiff = _arcStartLocalPosition - arcCenterLocalPosition ;
		float						startRadius = startDiff.magnitude ;
		Vector3						endDiff = _arcEndLocalPosition - arcCenterLocalPosition ;
		float						endRadius = endDiff.magnitude ;

		// compute radians between those angles
		float						radians = Vector3.Angle( startDiff, endDiff ) * Mathf.Deg2Rad ;

		// get radius
		radius = startRadius ;
		
		// check for coherence
		if( !Mathf.Approximately( startRadius, endRadius ) )
		{
			Debug.LogWarning( "It seems the arc is not defined with proper points : radius is not constant." ) ;
		}

		// compute length
		pathLength = radians * radius ;

		// create local coordinate system, considered
		firstVectorOfLocalCoordinatesSystem = startDiff.normalized ;
		
		// considering the quad i-j-k is a direct one, k = -j before corecting orientation kept in a multiplier
		// (a half circle has no normal of its own : it is then taken in the horizontal plane)
		Vector3						arcNormal = Vector3.Cross( startDiff, endDiff ).normalized ;
		// n×first equals the part of the end direction that is perpendicular to the start, so
		// value 0 is the start and pathLength reaches the end. When start and end are parallel,
		// the cross is zero and world up is used as the normal.
		secondVectorOfLocalCoordinatesSystem = Vector3.Cross( arcNormal != Vector3.zero ? arcNormal : Vector3.up, firstVectorOfLocalCoordinatesSystem ).normalized ;

		// check if we have to reverse the direction of the velocity
		orientationMultiplier = Vector3.Dot( Vector3.up, Vector3.Cross( firstVectorOfLocalCoordinatesSystem, secondVectorOfLocalCoordinatesSystem ) ) < 0f ? 1f : -1f ;
	}


	public override void ApplyLocalyToTransform( Transform transformToModify, float floatValue )
	{
		float				value = floatValue / radius ;

		// set position
		transformToModify.localPosition =
				arcCenterLocalPosition
				+ radius * ( firstVectorOfLocalCoordinatesSystem * Mathf.Cos( value )
								+ secondVectorOfLocalCoordinatesSystem * Mathf.Sin( value ) ) ;

		// set rotation
		Quaternion				newRotation = Quaternion.identity ;
		newRotation.SetLookRotation( orientationMultiplier * ( arcCenterLocalPosition - transformToModify.localPosition ), Vector3.up ) ;
		transformToModify.localRotation = newRotation ;
	}


	public override void ApplyToRigidbody( Rigidbody rigidbodyToModify, float floatValue )
	{
		float				value = floatValue / radius ;
		Transform			parent = rigidbodyToModify.transform.parent ;

		// set position
		Vector3					newPosition =
								arcCenterLocalPosition
								+ radius * ( firstVectorOfLocalCoordinatesSystem * Mathf.Cos( value )
												+ secondVectorOfLocalCoordinatesSystem * Mathf.Sin( value ) ) ;
		rigidbodyToModify.MovePosition( parent != null ? parent.TransformPoint( newPosition ) : newPosition ) ;

	
		// set rotation
		Quaternion				newRotation = Quaternion.identity ;
		// The local-space position is used for the look, and only the results are converted
		// through the parent.
		newRotation.SetLookRotation(	orientationMultiplier * ( arcCenterLocalPosition - newPosition ),
										Vector3.up ) ;
		rigidbodyToModify.MoveRotation( parent != null ? parent.rotation * newRotation : newRotation ) ;
	}


	public override Vector3 GetLocalPositionForValue( float floatValue )
	{
		float				value = floatValue / radius ;

		// set position
		return(	arcCenterLocalPosition
				+ radius * ( firstVectorOfLocalCoordinatesSystem * Mathf.Cos( value )
								+ secondVectorOfLocalCoordinatesSystem * Mathf.Sin( value ) ) ) ;

	}


	public override Quaternion GetLocalRotationForValue( float floatValue )
	{
		// Default up is Vector3.up, matching the other rotation code.
		return( Quaternion.LookRotation( orientationMultiplier * ( arcCenterLocalPosition - GetLocalPositionForValue( floatValue ) ) ) ) ;
	}
	
	public override Vector3 GetPositiveDirectionVectorForValue( float floatValue )
	{
		// The rotation faces cross(travel, up), so its right axis is the travel direction on
		// horizontal arcs.
		return( GetLocalRotationForValue( floatValue ) * Vector3.right ) ;
	}


}
