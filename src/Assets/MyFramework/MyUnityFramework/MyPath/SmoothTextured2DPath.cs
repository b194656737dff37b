using UnityEngine;
using System.Collections.Generic;



/// <summary>
/// Builds a flat ribbon mesh along smoothPath. Sample distances are taken every
/// distanceBetweenMeshPoints, plus one at the requested length. The path's positions and rotations
/// at those distances give a pair of vertices offset ±half meshPathWidth along each rotation's
/// forward axis. Consecutive pairs form two triangles per quad. U is the distance times
/// textureMeshRatio and V is 0 or 1 across the width. BuildPathMesh() stops one spacing short of
/// the full length, while BuildPathMeshComplete covers all of it.
/// </summary>
public class SmoothTextured2DPath : MonoBehaviour_CustomBase
{
	public SmoothPath					smoothPath ;
	public MeshFilter					pathMeshFilter ;
	public float						distanceBetweenMeshPoints = 1f ;
	public float						meshPathWidth = 1f ;
	public float						textureMeshRatio = 1f ;
	public bool							returnedNormals = false ;

	[ContextMenu("Build Path Mesh")]
	public void BuildPathMesh( )
	{
		if( pathMeshFilter == null )
		{
			Debug.LogError( "pathMeshFilter is null" ) ;
			return ;
		}

		if( smoothPath == null )
		{
			Debug.LogError( "smoothPath is null" ) ;
			return ;
		}

		BuildPathMesh( smoothPath.pathLength - distanceBetweenMeshPoints ) ;
	}

	[ContextMenu("Build Path Mesh Complete")]
	public void BuildPathMeshComplete( )
	{
		if( pathMeshFilter == null )
		{
			Debug.LogError( "pathMeshFilter is null" ) ;
			return ;
		}

		if( smoothPath == null )
		{
			Debug.LogError( "smoothPath is null" ) ;
			return ;
		}
		
		BuildPathMesh( smoothPath.pathLength ) ;
	}


	public void BuildPathMesh( float pathLengthUsed )
	{
		if( pathMeshFilter == null )
		{
			Debug.LogError( "pathMeshFilter is null" ) ;
			return ;
		}

		if( smoothPath == null )
		{
			Debug.LogError( "smoothPath is null" ) ;
			return ;
		}
		
		Mesh							mesh = null ;

		// create mesh filter
		mesh = pathMeshFilter.mesh ;
		if( mesh == null )
		{
			pathMeshFilter.mesh = new Mesh( ) ;
			mesh = pathMeshFilter.mesh ;
		}
		
		// clear mesh
		mesh.Clear( ) ;


		// allocate arrays
		int								quadsCount = Mathf.CeilToInt( pathLengthUsed / distanceBetweenMeshPoints ) ;
		// Example: length 10.5 and spacing 1 give quadsCount 11, 24 vertices and 66 triangle
		// indices. A length of 0 gives two vertices and no triangles.
		Vector3[]						points = new Vector3[(1 + quadsCount) * 2] ;
		int[]							triangles = new int[quadsCount * 2 * 3] ;
		Vector2[]						uvs = new Vector2[(1 + quadsCount) * 2] ;

		// path offsets
		float[]							pathOffsets = new float[quadsCount + 1] ;
		for( int indexOfDistance = 0 ; indexOfDistance < quadsCount ; indexOfDistance++ )
		{
			pathOffsets[indexOfDistance] = indexOfDistance * distanceBetweenMeshPoints ;
		}
		// The last sample is the exact length, e.g. 10.5 rather than 11, so the final quad may be
		// shorter.
		pathOffsets[quadsCount] = pathLengthUsed ;


		// get path points local positions
		List<Vector3>					pathPositions = smoothPath.GetLocalPositionsForValues( pathOffsets ) ;
		List<Quaternion>				pathRotations = smoothPath.GetLocalRotationsForValues( pathOffsets ) ;

		// get firts positions and rotations
		points[0] = pathPositions[0] + pathRotations[0] * ( Vector3.forward * 0.5f * meshPathWidth ) ;
		points[1] = pathPositions[0] + pathRotations[0] * ( Vector3.forward * -0.5f * meshPathWidth ) ;
		uvs[0] = new Vector2( pathOffsets[0] * textureMeshRatio, 0f ) ;  
		uvs[1] = new Vector2( pathOffsets[0] * textureMeshRatio, 1f ) ;
		for( int indexOfDistance = 1 ; indexOfDistance < quadsCount + 1 ; indexOfDistance++ )
		{
			points[2 * indexOfDistance] = pathPositions[indexOfDistance] + pathRotations[indexOfDistance] * ( Vector3.forward * 0.5f * meshPathWidth ) ;
			points[2 * indexOfDistance + 1] = pathPositions[indexOfDistance] + pathRotations[indexOfDistance] * ( Vector3.forward * -0.5f * meshPathWidth ) ;
			uvs[2 * indexOfDistance] = new Vector2( pathOffsets[indexOfDistance] * textureMeshRatio, 0f ) ;  
			uvs[2 * indexOfDistance + 1] = new Vector2( pathOffsets[indexOfDistance] * textureMeshRatio, 1f ) ;  
			
			// Quad i uses triangles (2i-2, 2i-1, 2i) and (2i-1, 2i+1, 2i), e.g. (0,1,2) and
			// (1,3,2) for the first quad. returnedNormals swaps the last two indices, reversing
			// winding and so the facing side.
			triangles[6 * (indexOfDistance - 1)] = 2 * indexOfDistance - 2 ;
			if( returnedNormals )
			{
				triangles[6 * (indexOfDistance - 1) + 1] = 2 * indexOfDistance ;
				triangles[6 * (indexOfDistance - 1) + 2] = 2 * indexOfDistance - 1 ;
			}
			else
			{
				triangles[6 * (indexOfDistance - 1) + 1] = 2 * indexOfDistance - 1 ;
				triangles[6 * (indexOfDistance - 1) + 2] = 2 * indexOfDistance ;
			}

			triangles[6 * (indexOfDistance - 1) + 3] = 2 * indexOfDistance - 1 ;
			if( returnedNormals )
			{
				triangles[6 * (indexOfDistance - 1) + 4] = 2 * indexOfDistance ;
				triangles[6 * (indexOfDistance - 1) + 5] = 2 * indexOfDistance + 1 ;
			}
			else
			{
				triangles[6 * (indexOfDistance - 1) + 4] = 2 * indexOfDistance + 1 ;
				triangles[6 * (indexOfDistance - 1) + 5] = 2 * indexOfDistance ;
			}
		}

		// fill mesh data with points
		mesh.vertices = points ;
		mesh.uv = uvs ;
		mesh.triangles = triangles ;
		
		// settings mesh to mesh filter if not
		if( pathMeshFilter != null && pathMeshFilter.sharedMesh != mesh )
		{
			// Assigns the mesh when the filter's shared mesh is a different object.
			pathMeshFilter.sharedMesh = mesh ;
		}

		// recalculate normals and optimize
		mesh.RecalculateNormals( ) ;
		mesh.RecalculateBounds( ) ;
		mesh.Optimize( ) ;
	}
}
