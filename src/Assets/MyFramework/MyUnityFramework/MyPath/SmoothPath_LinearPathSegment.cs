/*
 * Moves along one straight path piece: a distance is clamped to [0, pathLength] and placed that
 * far from originLocalPosition along localDirection, so values outside the range stick to the
 * ends. Rotation is the same along the whole piece. Init only stores what it is given; the
 * segmented path builder passes a unit direction with the matching length.
 */
using UnityEngine;



public class SmoothPath_LinearPathSegment : SmoothPath_PathSegment
{
	public Vector3				originLocalPosition ;
	public Vector3				localDirection ;

	public void Init( float _pathLength, Vector3 _originLocalPosition, Vector3 _localDirection )
	{
		pathLength = _pathLength ;

		originLocalPosition = _originLocalPosition ;
		localDirection = _localDirection ;
	}


	public override void ApplyLocalyToTransform( Transform transformToModify, float floatValue )
	{
		// set position
		transformToModify.localPosition = originLocalPosition
											+ localDirection * Mathf.Clamp( floatValue, 0f, pathLength ) ;

		// set rotation
		Quaternion				newRotation = Quaternion.identity ;
		// For a direction of +x, Cross gives +z, so forward points sideways, perpendicular to
		// travel.
		newRotation.SetLookRotation( Vector3.Cross( localDirection, Vector3.up ), Vector3.up ) ;
		transformToModify.localRotation = newRotation ;
	}


	public override void ApplyToRigidbody( Rigidbody rigidbodyToModify, float floatValue )
	{
		Transform			parent = rigidbodyToModify.transform.parent ;

		// set position
		Vector3					newPosition = originLocalPosition
											+ localDirection * Mathf.Clamp( floatValue, 0f, pathLength ) ;
		// MovePosition and MoveRotation expect world space, so local results go through the parent
		// when there is one.
		rigidbodyToModify.MovePosition( parent != null ? parent.TransformPoint( newPosition ) : newPosition ) ;
		// set rotation
		Quaternion				newRotation = Quaternion.identity ;
		newRotation.SetLookRotation( Vector3.Cross( localDirection, Vector3.up ), Vector3.up ) ;
		rigidbodyToModify.MoveRotation( parent != null ? parent.rotation * newRotation : newRotation ) ;
	}


	public override Vector3 GetLocalPositionForValue( float floatValue )
	{
		// set position
		return( originLocalPosition + localDirection * Mathf.Clamp( floatValue, 0f, pathLength ) ) ;
	}
	public override Quaternion GetLocalRotationForValue( float floatValue )
	{
		// set rotation
		Quaternion				newRotation = Quaternion.identity ;
		newRotation.SetLookRotation( Vector3.Cross( localDirection, Vector3.up ), Vector3.up ) ;
		return( newRotation ) ;
	}


	public override Vector3 GetPositiveDirectionVectorForValue( float floatValue )
	{
		return( localDirection ) ;
	}
}
