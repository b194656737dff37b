/*
 * Builds a path from an ordered list of node transforms as a chain of segment objects: straight
 * pieces only, or straight pieces joined by rounded arcs at the corners when cornerRadius is
 * positive. A distance along the path is wrapped into [0, pathLength) with Mathf.Repeat. It is
 * matched to a segment by walking pathSegments and summing their lengths, and the remainder is the
 * segment-local distance. Queries over many values sort them once and sweep the segments in a
 * single pass. pathLength has to equal the sum of segment lengths for wrapping and sweeping to
 * line up. BuildPathSegmentsFromNodes recomputes that sum, and OnEnable fills it in when it is not
 * positive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class SmoothPathSegmented : SmoothPath
{
	/// <summary>
	/// A path corner. isLinkedToNext decides whether a segment is built from this node to the next,
	/// and whether the arc at the next node is built.
	/// </summary>
	[System.Serializable]
	public class Node
	{
		public Transform 			nodeTransform ;

		// link to the next one
		public bool 				isLinkedToNext = true ;

		public Node( )
			: this( null, true )
		{ }
		public Node( Transform _nodeTransform, bool _isLinkedToNext )
		{
			nodeTransform = _nodeTransform ;
			isLinkedToNext = _isLinkedToNext ;
		}
	}
	/// <summary>
	/// Read in list order, and the last node links back to the first.
	/// </summary>
	public List<Node> nodes ;

	/// <summary>
	/// Their order is the path order. The build creates these ScriptableObject instances and
	/// destroys them when it rebuilds.
	/// </summary>
	public List<SmoothPath_PathSegment>		pathSegments ;

	/// <summary>
	/// Zero or less builds straight segments only; otherwise it is the wanted arc radius, shrunk at
	/// corners whose edges are too short.
	/// </summary>
	public float			cornerRadius = 1f ;


	
	public override void OnEnable( )
	{
		// A stored positive length is kept as is; only a non-positive one is rebuilt from the
		// segments, skipping null entries.
		if( pathLength <= 0f )
		{
			pathLength = 0f ;
			if( pathSegments != null )
			{
				for( int i = 0 ; i < pathSegments.Count ; i++ )
				{
					SmoothPath_PathSegment				pathSegment = pathSegments[i] ;

					if( pathSegment != null )
					{
						pathLength += pathSegment.pathLength ;
					}
				}
			}
		}
	}
	#region Get functions

	public override List<Vector3> GetLocalPositionsForValues( float[] values )
	{
		// Copied because the wrapping below would otherwise overwrite the caller's array.
		values = ( float[] )values.Clone( ) ;
		// create output array
		Vector3[]			outputVectors = new Vector3[values.Length] ;

		// constants
		int[]				originalIndices = new int[values.Length] ;
		
		for( int i = 0 ; i < values.Length ; i++ )
		{
			// original indicies
			originalIndices[i] = i ;

			// repeat values
			values[i] = Mathf.Repeat( values[i], pathLength ) ;
		}
		
		// sort original indices
		List<int>			originalIndicesList = originalIndices.ToList( ) ;
		// Indices are sorted rather than values, so each result can be written back at its input's
		// original position.
		originalIndicesList.Sort( ( x, y ) => { return values[x] < values[y] ? -1 : ( values[x] > values[y] ? 1 : 0 ) ; } ) ;
		originalIndices = originalIndicesList.ToArray( ) ;
		
		// dispatch and process positions
		float				valueBase = 0.0f ;
		// Example: segment lengths 3 and 2 (pathLength 5) and inputs [7, 1, 4] wrap to [2, 1, 4],
		// giving the order [1, 0, 2]. 1 and 2 fall in segment 0, then valueBase becomes 3 and 4
		// lands in segment 1 at local 1. Inputs never reached keep Vector3.zero.
		for( int indexOfTable = 0, indexOfSegment = 0 ; indexOfSegment < pathSegments.Count && indexOfTable < originalIndices.Length ; indexOfSegment++ )
		{
			SmoothPath_PathSegment				segment = pathSegments[indexOfSegment] ;

			while( indexOfTable < originalIndices.Length
					&& values[originalIndices[indexOfTable]] - valueBase < segment.pathLength )
			{
				outputVectors[originalIndices[indexOfTable]] = segment.GetLocalPositionForValue( values[originalIndices[indexOfTable]] - valueBase ) ;
				indexOfTable++ ;
			}
			
			valueBase += segment.pathLength ;
		}

		return( outputVectors.ToList( ) ) ;
	}


	public override List<Quaternion> GetLocalRotationsForValues( float[] values )
	{
		// Same copy, wrap, sort and sweep as for positions, but asking each segment for a
		// rotation; unreached entries keep the default Quaternion.
		values = ( float[] )values.Clone( ) ;
		// create output array
		Quaternion[]		outputRotations = new Quaternion[values.Length] ;

		// constants
		int[]				originalIndices = new int[values.Length] ;
		
		for( int i = 0 ; i < values.Length ; i++ )
		{
			// original indices
			originalIndices[i] = i ;

			// repeat values
			values[i] = Mathf.Repeat( values[i], pathLength ) ;
		}
		
		// sort original indices
		List<int>			originalIndicesList = originalIndices.ToList( ) ;
		originalIndicesList.Sort( ( x, y ) => { return values[x] < values[y] ? -1 : ( values[x] > values[y] ? 1 : 0 ) ; } ) ;
		originalIndices = originalIndicesList.ToArray( ) ;

		// dispatch and process positions
		float				valueBase = 0.0f ;
		for( int indexOfTable = 0, indexOfSegment = 0 ; indexOfSegment < pathSegments.Count && indexOfTable < originalIndices.Length ; indexOfSegment++ )
		{
			SmoothPath_PathSegment				segment = pathSegments[indexOfSegment] ;

			while( indexOfTable < originalIndices.Length
					&& values[originalIndices[indexOfTable]] - valueBase < segment.pathLength )
			{
				outputRotations[originalIndices[indexOfTable]] = segment.GetLocalRotationForValue( values[originalIndices[indexOfTable]] - valueBase ) ;
				indexOfTable++ ;
			}

			valueBase += segment.pathLength ;
		}

		return( outputRotations.ToList( ) ) ;
	}
	#endregion
	
	#region Applying

	public override void ApplyPathToTransformForValues<T>( List<T> elements, float offset )
	{
		// sort elements list by the element offset
		elements.Sort( ( x, y ) => { return x.GetPathPosition( ) < y.GetPathPosition( ) ? -1
	                                                    : ( x.GetPathPosition( ) > y.GetPathPosition( ) ? 1 : 0 ) ; } ) ;
		// The first sort reorders the caller's list in place by raw path position. The second sort
		// works on this copy by wrapped position plus offset, so the caller's order is left as the
		// first sort set it.
		elements = new List<T>( elements ) ;
		// Wrapping example: pathLength 10, path position 8 and offset 5 give 3, so this element
		// comes before one at wrapped 4.
		elements.Sort( ( x, y ) => Mathf.Repeat( x.GetPathPosition( ) + offset, pathLength ).CompareTo( Mathf.Repeat( y.GetPathPosition( ) + offset, pathLength ) ) ) ;

		// constants
		float					valueBase = 0.0f ;
		int						elementsIndex = 0 ;
		int						elementsCount = elements.Count ;

		// process every transform
		int						segementsCount = pathSegments.Count ;
		for( int segmentsIndex = 0 ; segmentsIndex < segementsCount && elementsIndex < elementsCount ; segmentsIndex++ )
		{
			// get path segment
			SmoothPath_PathSegment		pathSegment = pathSegments[segmentsIndex] ;

			while( elementsIndex < elementsCount
				   && Mathf.Repeat( elements[elementsIndex].GetPathPosition( ) + offset, pathLength ) - valueBase < pathSegment.pathLength )
			{
				// The inner Repeat keeps the segment-local value within [0, segment length).
				pathSegment.ApplyLocalyToTransform(	elements[elementsIndex].GetTransform( ),
												Mathf.Repeat( Mathf.Repeat( elements[elementsIndex].GetPathPosition( ) + offset, pathLength ) - valueBase, pathSegment.pathLength ) ) ;

				elementsIndex++ ;
			}

			valueBase += pathSegment.pathLength ;
		}
	}


	public override void ApplyPathToRigidbodiesForValues<T>( List<T> elements, float offset )
	{
		// sort elements list by the element offset
		elements.Sort( ( x, y ) => { return x.GetPathPosition( ) < y.GetPathPosition( ) ? -1
	                                                    : ( x.GetPathPosition( ) > y.GetPathPosition( ) ? 1 : 0 ) ; } ) ;
		// Same two-step sort and sweep as for transforms. Each segment's ApplyToRigidbody handles
		// the move in world space.
		elements = new List<T>( elements ) ;
		elements.Sort( ( x, y ) => Mathf.Repeat( x.GetPathPosition( ) + offset, pathLength ).CompareTo( Mathf.Repeat( y.GetPathPosition( ) + offset, pathLength ) ) ) ;

		// constants
		float					valueBase = 0.0f ;
		int						elementsIndex = 0 ;
		int						elementsCount = elements.Count ;

		// process every rigidbody
		int						segementsCount = pathSegments.Count ;
		for( int segmentsIndex = 0 ; segmentsIndex < segementsCount && elementsIndex < elementsCount ; segmentsIndex++ )
		{
			// get path segment
			SmoothPath_PathSegment		pathSegment = pathSegments[segmentsIndex] ;

			while( elementsIndex < elementsCount
				   && Mathf.Repeat( elements[elementsIndex].GetPathPosition( ) + offset, pathLength ) - valueBase < pathSegment.pathLength )
			{
				pathSegment.ApplyToRigidbody(	elements[elementsIndex].GetRigidbody( ),
												Mathf.Repeat( Mathf.Repeat( elements[elementsIndex].GetPathPosition( ) + offset, pathLength ) - valueBase, pathSegment.pathLength ) ) ;

				elementsIndex++ ;
			}
			
			valueBase += pathSegment.pathLength ;
		}
	}


	public override Vector3 GetPositiveDirectionVector<T>( T element, float offset )
	{
		return( GetPositiveDirectionVector( element.GetPathPosition( ) + offset ) ) ;
	}
	/// <summary>
	/// Linear scan for the first segment containing the wrapped value. It falls back to
	/// Vector3.forward when none does, e.g. with an empty segment list.
	/// </summary>
	public override Vector3 GetPositiveDirectionVector( float floatValue )
	{
		// constants
		float						valueBase = 0.0f ;

		// process every segment
		int							segementsCount = pathSegments.Count ;
		for( int segmentsIndex = 0 ; segmentsIndex < segementsCount ; segmentsIndex++ )
		{
			// get path segment
			SmoothPath_PathSegment		pathSegment = pathSegments[segmentsIndex] ;

			if( Mathf.Repeat( floatValue, pathLength ) - valueBase < pathSegment.pathLength )
			{
				return( pathSegment.GetPositiveDirectionVectorForValue( Mathf.Repeat( floatValue, pathLength ) - valueBase ) ) ;
			}
			valueBase += pathSegment.pathLength ;
		}

		// default case
		return( Vector3.forward ) ;
	}
	#endregion

	#region obsolete functions
	
	[System.Obsolete("Legacy Code", false)]
	public void ApplyPathToTransformForValues(	IList<Transform> transforms,
												float[] values )
	{
		ApplyPathToTransformForValues( transforms, values, 0.0f ) ;
	}
	/// <summary>
	/// Values are not sorted here, so every value is tested against every segment (segments ×
	/// values checks), and transforms and values are paired by index.
	/// </summary>
	[System.Obsolete("Legacy Code", false)]
	public void ApplyPathToTransformForValues(	IList<Transform> transforms,
												float[] values,
												float offset )
	{
		// constants
		float						valueBase = 0.0f ;

		// process every transform
		int							segementsCount = pathSegments.Count ;
		for( int segmentsIndex = 0 ; segmentsIndex < segementsCount ; segmentsIndex++ )
		{
			// get path segment
			SmoothPath_PathSegment		pathSegment = pathSegments[segmentsIndex] ;

			for( int transformIndex = 0 ; transformIndex < values.Length ; transformIndex++ )
			{
				float						finalValue = Mathf.Repeat( values[transformIndex] + offset, pathLength ) ;
				float						localValue = Mathf.Repeat( finalValue - valueBase, pathSegment.pathLength ) ;

				// The lower bound is checked explicitly because, unlike the sweep methods, earlier
				// segments have not already taken the smaller values.
				if( 	finalValue >= valueBase
						&& finalValue - valueBase < pathSegment.pathLength )
				{
					pathSegment.ApplyLocalyToTransform( transforms[transformIndex], localValue ) ;
				}
			}
			
			valueBase += pathSegment.pathLength ;
		}
	}
	#endregion

	#region Build functions

	/// <summary>
	/// Only the node list is reversed; pathSegments keeps the old order until
	/// BuildPathSegmentsFromNodes runs again.
	/// </summary>
	[ContextMenu("Reverse Nodes Order")]
	void ReverseNodesOrder( )
	{
		if( nodes == null )
		{
			Debug.LogWarning( "nodes is null" ) ;
			return ;
		}

		nodes.Reverse( ) ;
	}

	[ContextMenu("Build Nodes from transform children and build segments")]
	void BuildNodesFromTransformChildrenAndBuildPathSegments( )
	{
		BuildNodesFromTransformChildren( ) ;
		BuildPathSegmentsFromNodes( ) ;
	}


	/// <summary>
	/// Only children active in the hierarchy become nodes, all linked to their next. Sorting is by
	/// name string comparison, so "Node10" comes before "Node2".
	/// </summary>
	public void BuildNodesFromTransformChildren( )
	{
		// create or clear nodes list
		if( nodes == null )
		{
			nodes = new List<Node>( ) ;
		}
		nodes.Clear( ) ;

		// add children as nodes
		for( int i = 0 ; i < _transform.childCount ; i++ )
		{
			Transform			child = _transform.GetChild( i ) ;
			if( child.gameObject.activeInHierarchy )
			{
				nodes.Add( new Node( child, true ) ) ;
			}
		}

		// sort them by name
		nodes.Sort( ( x, y ) => { return( x.nodeTransform.name.CompareTo( y.nodeTransform.name ) ) ; } ) ;
	}


	/// <summary>
	/// Needs at least two nodes. Old segment instances are destroyed with DestroyImmediate before
	/// the list is cleared, so rebuilding leaves no orphaned instances.
	/// </summary>
	[ContextMenu("Build PathSegments from Nodes")]
	public void BuildPathSegmentsFromNodes( )
	{
		// checks
		if( nodes == null )
		{
			Debug.LogWarning( "nodes is null" ) ;
			return ;
		}
		if( nodes.Count <= 1 )
		{
			Debug.LogWarning( "nodes has less than 2 elements" ) ;
			return ;
		}

		if( pathSegments != null )
		{
			// destroy segment instanceds
			for( int i = 0 ; i < pathSegments.Count ; i++ )
			{
				DestroyImmediate( pathSegments[i] ) ;
			}
			pathSegments.Clear( ) ;
		}
		else
		{
			// create or clear nodes list
			pathSegments = new List<SmoothPath_PathSegment>( ) ;
		}
		
		// for either casse, recalculate path length
		pathLength = 0f ;

		if( cornerRadius <= 0f )
		{
			// linear only version
			for( int indexOfNode = 0 ; indexOfNode < nodes.Count ; indexOfNode++ )
			{
				Node				node = nodes[indexOfNode] ;

				if( node.isLinkedToNext )
				{
					// The last node's next is index 0, so a linked last node closes the loop.
					Vector3				vectorToNext = nodes[indexOfNode + 1 < nodes.Count ? indexOfNode + 1 : 0].nodeTransform.localPosition - node.nodeTransform.localPosition ;
					float				distance = vectorToNext.magnitude ;
	
					SmoothPath_LinearPathSegment			segment = ScriptableObject.CreateInstance<SmoothPath_LinearPathSegment>( ) ;
					segment.Init( distance, node.nodeTransform.localPosition, vectorToNext / distance ) ;
					pathSegments.Add( segment ) ;
					pathLength += segment.pathLength ;
				}
			}
		}
		else
		{
			// linear and circular version
			for( int indexOfNode = 0 ; indexOfNode < nodes.Count ; indexOfNode++ )
			{
				Node				node = nodes[indexOfNode] ;

				if( node.isLinkedToNext )
				{
					// get current, previous and next nodes
					 Node				previousNode = nodes[indexOfNode - 1 >= 0 ? indexOfNode - 1 : nodes.Count - 1] ;
					 Node				nextNode = nodes[indexOfNode + 1 < nodes.Count ? indexOfNode + 1 : 0] ;
					 Node				nextNextNode = nodes[indexOfNode + 2 < nodes.Count ? indexOfNode + 2 : indexOfNode + 2 - nodes.Count] ;
	
					// compute correct length
					Vector3		vectorToPrevious = previousNode.nodeTransform.localPosition - node.nodeTransform.localPosition ;
					Vector3		vectorToNext = nextNode.nodeTransform.localPosition - node.nodeTransform.localPosition ;
					Vector3		vectorFromNext = -vectorToNext ;
					Vector3		vectorToNextNext = nextNextNode.nodeTransform.localPosition - nextNode.nodeTransform.localPosition ;

					// compute angles between segments
					float		previousAngle = Vector3.Angle( vectorToPrevious, vectorToNext ) * Mathf.Deg2Rad ;
					float		nextAngle = Vector3.Angle( vectorFromNext, vectorToNextNext ) * Mathf.Deg2Rad ;

					// get corners info
					float		cornerLength = 0.0f ;
					// An arc is built only when the incoming edge exists (previous node linked)
					// and the two edges are not collinear.
					if( previousNode.isLinkedToNext									// only if we are fully linked
						&& !Mathf.Approximately( previousAngle, 0f )			// only if we are not really in line
						&& !Mathf.Approximately( previousAngle, Mathf.PI ) )	// only if we are not really in line
					{
						// A circle of radius r inside corner angle θ touches both edges at r /
						// tan(θ/2) from the vertex. That tangent length is clamped to half of each
						// edge so neighbouring corners cannot overlap, and arcRadius is recomputed
						// so the arc still touches both edges. Example: right angle, cornerRadius
						// 1, edges of 10 give cornerLength 1 and arcRadius 1; edges of 1 give
						// cornerLength 0.5 and arcRadius 0.5.
						float				halfTan = ( 		Mathf.Tan( previousAngle / 2f ) > 0f
																? Mathf.Tan( previousAngle / 2f )
																: 1f ) ;
						cornerLength = Mathf.Min( cornerRadius / halfTan,
													vectorToPrevious.magnitude / 2f,
													vectorToNext.magnitude / 2f ) ;
						float				arcRadius = cornerLength * halfTan ;

						// create circular segment
						SmoothPath_CircularPathSegment			segment = ScriptableObject.CreateInstance<SmoothPath_CircularPathSegment>( ) ;
						// The arc center lies on the corner's bisector at the hypotenuse distance
						// √(arcRadius² + cornerLength²) from the node, e.g. √2 for the right-angle
						// example. The resulting arc spans π/2, about 1.571 long.
						segment.Init(	node.nodeTransform.localPosition + ( vectorToPrevious.normalized + vectorToNext.normalized ).normalized * Mathf.Sqrt( arcRadius * arcRadius + cornerLength * cornerLength ),
											node.nodeTransform.localPosition + vectorToPrevious.normalized * cornerLength,
											node.nodeTransform.localPosition + vectorToNext.normalized * cornerLength ) ;
						pathSegments.Add( segment ) ;
						pathLength += segment.pathLength ;
					}

					float		nextCornerPathLength = 0.0f ;
					// Same tangent length at the next node, computed only when that node's arc
					// will exist, so this straight piece stops exactly where that arc starts.
					if( nextNode.isLinkedToNext
						&& !Mathf.Approximately( nextAngle, 0f )
						&& !Mathf.Approximately( nextAngle, Mathf.PI ) )
					{
						// next corner length is actually the same as the current corner length but using the new reference angle
						nextCornerPathLength = Mathf.Min( 	cornerRadius / Mathf.Tan( nextAngle / 2f ),
															vectorFromNext.magnitude / 2f,
															vectorToNextNext.magnitude / 2f ) ;
					}
	
	
					// straight path
					SmoothPath_LinearPathSegment		linearSegment = ScriptableObject.CreateInstance<SmoothPath_LinearPathSegment>( ) ;
					// Example: an edge of 10 with corner lengths 1 at both ends gives a piece from
					// 1 to 9 along the edge, length 8. Each node's arc is added before its
					// outgoing line, so the path alternates arc, line, arc, line.
					linearSegment.Init(	vectorToNext.magnitude - cornerLength - nextCornerPathLength,
											node.nodeTransform.localPosition + vectorToNext.normalized * cornerLength,
											vectorToNext.normalized ) ;
					pathSegments.Add( linearSegment ) ;
					pathLength += linearSegment.pathLength ;
				}
			}
		}
		
		return ;
	}
	#endregion
}
