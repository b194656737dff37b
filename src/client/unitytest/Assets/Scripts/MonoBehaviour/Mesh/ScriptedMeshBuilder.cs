/*
 * Rebuilds an assigned Mesh in place from editor context menu entries, either as a flat regular
 * hexagon or as a hexagonal prism with top, bottom and side faces. Each builder clears the mesh,
 * fills vertex, UV and triangle arrays of matching length, then recalculates normals and bounds.
 * The prism entries share one generic builder that takes the top and bottom altitudes. All shapes
 * lie in the XZ plane with a pointy end along z and a circumradius of hexagonalHeight/2.
 */
using UnityEngine;

public class ScriptedMeshBuilder : MonoBehaviour_CustomBase
{
	/// <summary>
	/// The mesh is overwritten, not copied, so every user of this mesh sees the rebuilt shape.
	/// </summary>
	public Mesh meshToBuildOn;
	
	[Header("Dimensions")]
	public float hexagonalHeight = 2f;
	public float hexagone3D_BottomAltitude = 0f;
	public float hexagone3D_TopAltitude = 1f;
	
	[ContextMenu("Create Plane Hexagone")]
	protected void CreateHexagoneMesh()
	{
		if(meshToBuildOn == null)
		{
			Debug.LogWarning("meshToBuildOn is not set. Can't build the mesh.");
			return;
		}
		
		// Clearing first drops the old triangles, so the new vertex array can be shorter without
		// triangles indexing past it.
		meshToBuildOn.Clear();
		
		Vector3 directionRightForward = Vector3.right;
		// The second axis is -forward, so a negative factor on it below places a vertex at
		// positive z.
		Vector3 directionForwardUp = -Vector3.forward;
		
		float height = hexagonalHeight;
		// The flat-to-flat width of a regular hexagon is sqrt(3)/2 of its corner-to-corner size:
		// height 2 gives width about 1.732.
		float width = Mathf.Sqrt(3f)*0.5f*height;
		
		// Index 0 is the centre and 1 to 6 are the corners going clockwise from +z when seen from
		// above; with height 2, vertex 1 is (0,0,1) and vertex 2 is (0.866,0,0.5).
		Vector3[] vertices = new Vector3[]	{
											Vector3.zero,
											directionRightForward * (width*0f) + directionForwardUp * (-height/2f),
											directionRightForward * (width*0.5f) + directionForwardUp * (-height/4f),
											directionRightForward * (width*0.5f) + directionForwardUp * (+height/4f),
											directionRightForward * (width*0f) + directionForwardUp * (+height/2f),
											directionRightForward * (-width*0.5f) + directionForwardUp * (+height/4f),
											directionRightForward * (-width*0.5f) + directionForwardUp * (-height/4f)
											};
		
		// Six fan triangles around the centre, clockwise from above, so Unity treats them as
		// facing +y: for 0,1,2 the cross product of the edges points straight up.
		int[] triangles = new int[]	{
									0,1,2,
									0,2,3,
									0,3,4,
									0,4,5,
									0,5,6,
									0,6,1
									};
		
		// The UV array must have one entry per vertex (7 here); the centre maps to the middle of
		// the texture and every corner maps to its top-right corner.
		Vector2[] uvs = new Vector2[]	{
										Vector2.one * 0.5f,
										Vector2.one*1f,
										Vector2.one*1f,
										Vector2.one*1f,
										Vector2.one*1f,
										Vector2.one*1f,
										Vector2.one*1f
										};
		
		meshToBuildOn.vertices = vertices;
		meshToBuildOn.uv = uvs;
		// Vertices are assigned before triangles so the indices are checked against the new vertex
		// count.
		meshToBuildOn.triangles = triangles;
		
		meshToBuildOn.RecalculateNormals();
		meshToBuildOn.RecalculateBounds();
		
		meshToBuildOn.Optimize();
	}
	
	[ContextMenu("Create Volumic Hexagone")]
	protected void CreateVolumicHexagoneMesh()
	{
		// Passes 0 as the bottom, so the prism spans from y=0 up to hexagone3D_TopAltitude.
		CreateGenericHexagoneVolumeMesh(hexagone3D_TopAltitude, 0f);
	}
	
	[ContextMenu("Create Generic Hexagonal Volume")]
	protected void CreateGenericHexagonalVolumeMesh()
	{
		CreateGenericHexagoneVolumeMesh(hexagone3D_TopAltitude, hexagone3D_BottomAltitude);
	}
	
	/// <summary>
	/// Builds 14 vertices: indices 0 to 6 are the top hexagon and 7 to 13 are the same layout at
	/// bottomAltitude. The top, bottom and side triangles all share these vertices.
	/// </summary>
	protected void CreateGenericHexagoneVolumeMesh(float topAltitude, float bottomAltitude)
	{
		if(meshToBuildOn == null)
		{
			Debug.LogWarning("meshToBuildOn is not set. Can't build the mesh.");
			return;
		}
		
		meshToBuildOn.Clear();
		
		Vector3 directionRightForward = Vector3.right;
		Vector3 directionForwardUp = -Vector3.forward;
		Vector3 directionUp = Vector3.up;
		
		float height = hexagonalHeight;
		float width = Mathf.Sqrt(3f)*0.5f*height;
		
		// Both rings use the same corner order, so bottom vertex i+7 lies directly under top
		// vertex i.
		Vector3[] vertices = new Vector3[]	{
											// edgesTopFace
											directionUp * topAltitude,
											directionRightForward * (width*0f) + directionForwardUp * (-height/2f) + directionUp * topAltitude,
											directionRightForward * (width*0.5f) + directionForwardUp * (-height/4f) + directionUp * topAltitude,
											directionRightForward * (width*0.5f) + directionForwardUp * (+height/4f) + directionUp * topAltitude,
											directionRightForward * (width*0f) + directionForwardUp * (+height/2f) + directionUp * topAltitude,
											directionRightForward * (-width*0.5f) + directionForwardUp * (+height/4f) + directionUp * topAltitude,
											directionRightForward * (-width*0.5f) + directionForwardUp * (-height/4f) + directionUp * topAltitude,
											
											// edgesBottomFace
											directionUp * bottomAltitude,
											directionRightForward * (width*0f) + directionForwardUp * (-height/2f) + directionUp * bottomAltitude,
											directionRightForward * (width*0.5f) + directionForwardUp * (-height/4f) + directionUp * bottomAltitude,
											directionRightForward * (width*0.5f) + directionForwardUp * (+height/4f) + directionUp * bottomAltitude,
											directionRightForward * (width*0f) + directionForwardUp * (+height/2f) + directionUp * bottomAltitude,
											directionRightForward * (-width*0.5f) + directionForwardUp * (+height/4f) + directionUp * bottomAltitude,
											directionRightForward * (-width*0.5f) + directionForwardUp * (-height/4f) + directionUp * bottomAltitude
											};
		
		// Top triangles wind clockwise from above, bottom ones are reversed to face down, and each
		// side quad is two triangles that face outward when topAltitude is above bottomAltitude;
		// for 8,2,1 the normal is (0.5,0,0.866). Because the faces share vertices, recalculated
		// normals are averaged across the hexagon's edges.
		int[] triangles = new int[]	{
									// top face
									0,1,2,
									0,2,3,
									0,3,4,
									0,4,5,
									0,5,6,
									0,6,1,
									
									// bottom face
									7,9,8,
									7,10,9,
									7,11,10,
									7,12,11,
									7,13,12,
									7,8,13,
									
									// edges faces
									8,2,1,
									8,9,2,
									9,3,2,
									9,10,3,
									10,4,3,
									10,11,4,
									11,5,4,
									11,12,5,
									12,6,5,
									12,13,6,
									13,1,6,
									13,8,1
									};
		
		// The UV array must again match the vertex count (14), with each ring's centre at 0.5 and
		// its corners at 1.
		Vector2[] uvs = new Vector2[]	{
										Vector2.one * 0.5f,
										Vector2.one*1f,
										Vector2.one*1f,
										Vector2.one*1f,
										Vector2.one*1f,
										Vector2.one*1f,
										Vector2.one*1f,
										Vector2.one * 0.5f,
										Vector2.one*1f,
										Vector2.one*1f,
										Vector2.one*1f,
										Vector2.one*1f,
										Vector2.one*1f,
										Vector2.one*1f
										};
		
		meshToBuildOn.vertices = vertices;
		meshToBuildOn.uv = uvs;
		meshToBuildOn.triangles = triangles;
		
		meshToBuildOn.RecalculateNormals();
		meshToBuildOn.RecalculateBounds();
		
		meshToBuildOn.Optimize();
	}
}
