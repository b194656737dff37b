/*
 * Places objects on a circle in the plane of circleCenter's local right and forward axes, centred
 * on circleCenter.localPosition. A distance travelled along the path becomes an angle of distance
 * / radius radians, and the point is the center plus radius times the unit vector cos·right +
 * sin·forward. Every method rebuilds this formula from radius and circleCenter's current local
 * pose, so positions, rotations and directions agree as long as neither changes between calls. If
 * radius is not positive or circleCenter is missing, each method returns defaults or returns
 * early.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


public class SmoothPathCircular : SmoothPath
{
	/// <summary>
	/// Its localPosition and localRotation give the circle's center and plane, and results are
	/// written as local values of the moved objects, so both are read in the same parent space.
	/// </summary>
	public Transform circleCenter ;

	[Range(0f, 10f)]
	public float radius = 1f ;

	/// <summary>
	/// Chooses whether the computed rotations face the circle's center (true) or face outward
	/// (false).
	/// </summary>
	public bool 		lookTowardCenter = true ;



	/// <summary>
	/// +1 or -1, multiplied into the look direction in every rotation computed below.
	/// </summary>
	protected float		orientationMultiplier
	{
		get
		{
			return( lookTowardCenter ? 1f : -1f ) ;
		}
		
	}
	/// <summary>
	/// Circumference, e.g. radius 1.5 gives about 9.42. No method in this class calls it, so it
	/// must be called again after radius changes.
	/// </summary>
	public void RecalculatePathLength( )
	{
		pathLength = 2f * Mathf.PI * radius ;
	}
	public override List<Vector3> GetLocalPositionsForValues( float[] values )
	{
		// create output array
		Vector3[]		outputVectors = new Vector3[values.Length] ;

		// On the fallback path the list holds Vector3.zero for every input. Values beyond the
		// circumference need no wrapping, because cos and sin repeat every 2π.
		if( radius > 0f && circleCenter != null )
		{
			// constants
			float				valueMultiplier = 1f / radius ;
			Vector3				xMultiplier = circleCenter.localRotation * Vector3.right ;
			Vector3				yMultiplier = circleCenter.localRotation * Vector3.forward ;
			Vector3				centerBase = circleCenter.localPosition ;

			// loop for every input values
			for( int i = 0 ; i < values.Length ; i++ )
			{
				// Arc length to radians, e.g. radius 2 and value π give an angle of π/2, so the
				// point is the center plus 2 × the rotated forward axis.
				float				value = values[i] * valueMultiplier ;

				outputVectors[i] =
					centerBase
						+ radius * ( xMultiplier * Mathf.Cos( value )
										+ yMultiplier * Mathf.Sin( value ) ) ;
			}
		}
		
		return( outputVectors.ToList( ) ) ;
	}


	public override List<Quaternion> GetLocalRotationsForValues( float[] values )
	{
		// create output array
		Quaternion[]		outputRotations = new Quaternion[values.Length] ;

		// On the fallback path the entries keep the default Quaternion value, with all components
		// zero.
		if( radius > 0f && circleCenter != null )
		{
			// constants
			float						valueMultiplier = 1f / radius ;
			Vector3						xMultiplier = circleCenter.localRotation * Vector3.right ;
			Vector3						yMultiplier = circleCenter.localRotation * Vector3.forward ;
	
			// loop for every input values
			for( int i = 0 ; i < values.Length ; i++ )
			{
				float				value = values[i] * valueMultiplier ;

				outputRotations[i] = Quaternion.identity ;
				// The radial vector times -orientationMultiplier equals center minus point when
				// orientationMultiplier is 1, so forward looks at the center with world up as the
				// up hint.
				outputRotations[i].SetLookRotation(	-radius * orientationMultiplier * ( xMultiplier * Mathf.Cos( value )
																						+ yMultiplier * Mathf.Sin( value ) ),
													Vector3.up ) ;
			}
		}

		return( outputRotations.ToList( ) ) ;
	}


	public override void ApplyPathToTransformForValues<T>( List<T> elements,
															 float offset )
	{
		// constants
		elements.Sort( ( x, y ) => { return x.GetPathPosition( ) < y.GetPathPosition( ) ? -1
															: ( x.GetPathPosition( ) > y.GetPathPosition( ) ? 1 : 0 ) ; } ) ;
		// The sort above has already reordered the caller's list in place by path position, even
		// when this early return means nothing is moved.
		if( radius <= 0f || circleCenter == null )
		{
			return ;
		}

		// other constants
		float				valueMultiplier = 1f / radius ;
		Vector3				xMultiplier = circleCenter.localRotation * Vector3.right ;
		Vector3				yMultiplier = circleCenter.localRotation * Vector3.forward ;
		Vector3				centerBase = circleCenter.localPosition ;
	
		// setup transforms
		int					elementsCount = elements.Count ;
		for( int i = 0 ; i < elementsCount ; i++ )
		{
			Transform			transform = elements[i].GetTransform( ) ;

			// offset shifts every element together, e.g. radius 1, path position 1 and offset 0.5
			// give 1.5 radians.
			float				value = ( elements[i].GetPathPosition( ) + offset ) * valueMultiplier ;

			transform.localPosition =
				centerBase
					+ radius * ( xMultiplier * Mathf.Cos( value )
									+ yMultiplier * Mathf.Sin( value ) ) ;

			Quaternion				newRotation = Quaternion.identity ;
			newRotation.SetLookRotation(	-radius * orientationMultiplier * ( xMultiplier * Mathf.Cos( value )
																					+ yMultiplier * Mathf.Sin( value ) ),
											Vector3.up ) ;
			transform.localRotation = newRotation ;
		}
	}


	public override void ApplyPathToRigidbodiesForValues<T>( List<T> elements,
															 float offset )
	{
		// constants
		elements.Sort( ( x, y ) => { return x.GetPathPosition( ) < y.GetPathPosition( ) ? -1
															: ( x.GetPathPosition( ) > y.GetPathPosition( ) ? 1 : 0 ) ; } ) ;
		if( radius <= 0f || circleCenter == null )
		{
			return ;
		}

		// other constants
		float				valueMultiplier = 1f / radius ;
		Vector3				xMultiplier = circleCenter.localRotation * Vector3.right ;
		Vector3				yMultiplier = circleCenter.localRotation * Vector3.forward ;
		Vector3				centerBase = circleCenter.localPosition ;
	
		// setup transforms
		int					elementsCount = elements.Count ;
		for( int i = 0 ; i < elementsCount ; i++ )
		{
			Rigidbody			rigidbody = elements[i].GetRigidbody( ) ;
			Transform			parent = rigidbody.transform.parent ;

			float				value = ( elements[i].GetPathPosition( ) + offset ) * valueMultiplier ;

			Vector3				newPosition =
				centerBase
					+ radius * ( xMultiplier * Mathf.Cos( value )
									+ yMultiplier * Mathf.Sin( value ) ) ;
			// MovePosition expects world space, so the local result goes through the parent's
			// TransformPoint. Bodies without a parent use it unchanged.
			rigidbody.MovePosition( parent != null ? parent.TransformPoint( newPosition ) : newPosition ) ;
		
			Quaternion				newRotation = Quaternion.identity ;
			newRotation.SetLookRotation(	-radius * orientationMultiplier * ( xMultiplier * Mathf.Cos( value )
																					+ yMultiplier * Mathf.Sin( value ) ),
											Vector3.up ) ;
			// Likewise, the local rotation is turned into world space by the parent's rotation.
			rigidbody.MoveRotation( parent != null ? parent.rotation * newRotation : newRotation ) ;
		}
	}


	
	public override Vector3 GetPositiveDirectionVector<T>( T element, float offset )
	{
		return( GetPositiveDirectionVector( element.GetPathPosition( ) + offset ) ) ;
	}
	public override Vector3 GetPositiveDirectionVector( float floatValue )
	{
		if( radius > 0f && circleCenter != null )
		{
			// constants
			float				valueMultiplier = 1f / radius ;
			Vector3				xMultiplier = circleCenter.localRotation * Vector3.right ;
			Vector3				yMultiplier = circleCenter.localRotation * Vector3.forward ;
		
			// constant vectors 
			float				value = floatValue * valueMultiplier ;

			// Tangent to the circle: the cross product of up with the inward radius vector. It is
			// not normalised, and its length is at most radius. Vector3.forward is returned on the
			// fallback path.
			return( Vector3.Cross(	Vector3.up,
									-radius * ( xMultiplier * Mathf.Cos( value )
													+ yMultiplier * Mathf.Sin( value ) ) ) ) ;
		}

		// default
		return( Vector3.forward ) ;
	}


}
