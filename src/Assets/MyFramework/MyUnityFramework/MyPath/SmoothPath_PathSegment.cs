/*
 * Base for one piece of a path, holding the length it covers. Its default methods do nothing or
 * return zero, identity and forward, so only the overrides in the derived segments actually move
 * or place anything.
 */
using UnityEngine;



public class SmoothPath_PathSegment : ScriptableObject
{
	#region Setup

	public float		pathLength ;

	#endregion

	#region Build and apply functions
	
	public virtual void ApplyLocalyToTransform( Transform transformToModify, float floatValue ) { }
	public virtual void ApplyToRigidbody( Rigidbody rigidbodyToModify, float floatValue ) { }

	#endregion

	#region Get fucntions...

	public virtual Vector3 GetLocalPositionForValue( float floatValue )
	{
		return( Vector3.zero ) ;
	}

	public virtual Quaternion GetLocalRotationForValue( float floatValue )
	{
		return( Quaternion.identity ) ;
	}

	public virtual Vector3 GetPositiveDirectionVectorForValue( float floatValue )
	{
		return( Vector3.forward ) ;
	}

	#endregion
}
