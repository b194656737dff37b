/*
 * Builds two procedural meshes on demand: a flat disk fanned around the origin and a ring that
 * overlaps the disk's rim and extends past it. Both use the same section count, so the ring's
 * inner and outer vertex pairs line up with the disk's rim vertices. The radius comes from
 * SetDiskSize or diskMeshRadiusUsed and is clamped by diskMeshMaxRadius. That radius also sets how
 * much of the disk texture is mapped. Each build clears and refills the meshes held by the two
 * MeshFilters, then assigns materials and recalculates normals and bounds.
 */
using UnityEngine;

public class DynamicDiskWithBorderMesh : MonoBehaviour_CustomBase 
{
	public MeshFilter diskMeshFilter;
	public MeshRenderer diskMeshRenderer;
	public Material diskMaterial;

	public MeshFilter borderMeshFilter;
	public MeshRenderer borderMeshRenderer;
	public Material borderMaterial;

	/// <summary>
	/// When true, the border's inner and outer sizes are fractions of the disk radius; when false,
	/// they are world units.
	/// </summary>
	public bool borderMeshUseRelativeSizeToDiskRadius =false;
	/// <summary>
	/// This is a floor on the section count and only matters when the arc-length rule gives fewer
	/// sections.
	/// </summary>
	[Range(4,64)]
	public int minNumberOfCircleSections = 8;
	[Range(0.001f,10f)]
	public float maxLengthOfCircleArc = 1f;

	public Vector2 diskUvCenter = Vector2.one * 0.5f;
	public float diskUvMaxRadius = 0.5f;
	/// <summary>
	/// At this radius the disk's UV circle reaches diskUvMaxRadius; it is also the upper clamp on
	/// the radius used.
	/// </summary>
	public float diskMeshMaxRadius = 5f;
	public float diskMeshRadiusUsed = 2f;

	public Vector2 borderUvCenter = Vector2.one * 0.5f;
	public float borderUvInnerRadius = 0.3f;
	public float borderUvOuterRadius = 0.5f;

	/// <summary>
	/// The inner size is how far the ring reaches inward over the disk; the outer size is how far
	/// it extends beyond the rim.
	/// </summary>
	public float borderMeshInnerSize = 0.3f;
	public float borderMeshOuterSize = 0.3f;
	/// <summary>
	/// This lifts the ring's inner vertices above the disk plane, while the outer vertices stay at
	/// y = 0.
	/// </summary>
	public float heightOfInnerPointsOfBorder = 0.01f;

	public void SetDiskSize(float diskTargetSize = 2f)
	{
		diskMeshRadiusUsed = diskTargetSize;
		BuildDiskWithBorder();
	}

	[ContextMenu("Build Disk With Border")]
	public void BuildDiskWithBorder()
	{
		if (diskMeshFilter == null) 
		{
			Debug.LogError ("diskMeshFilter is null");
			return;
		}
		if (borderMeshFilter == null) 
		{
			Debug.LogError ("borderMeshFilter is null");
			return;
		}

		Mesh diskMesh = null;
		// The mesh the filter already holds is reused, and a new one is created only when it is
		// null. Clear drops the old vertices and triangles before arrays of a different size are
		// assigned.
		diskMesh = diskMeshFilter.mesh;
		if (diskMesh == null) 
		{
			diskMeshFilter.mesh = new Mesh ();
			diskMesh = diskMeshFilter.mesh;
		}
		diskMesh.Clear ();

		Mesh borderMesh = null;
		borderMesh = borderMeshFilter.mesh;
		if (borderMesh == null) 
		{
			borderMeshFilter.mesh = new Mesh ();
			borderMesh = borderMeshFilter.mesh;
		}
		borderMesh.Clear ();

		float innerRadius = 0;
		float outerRadius = 0;
		float diskRadius = 0 ;

		if (borderMeshUseRelativeSizeToDiskRadius) 
		{
			// In relative mode, a radius of 2 with sizes 0.3 and 0.3 gives an inner and an outer
			// reach of 0.6 each.
			diskRadius = Mathf.Clamp (diskMeshRadiusUsed, 0, diskMeshMaxRadius);
			innerRadius = borderMeshInnerSize * diskRadius ;
			outerRadius = borderMeshOuterSize * diskRadius ;
		} 
		else 
		{
			innerRadius = borderMeshInnerSize;
			outerRadius = borderMeshOuterSize;
			// In absolute mode the disk radius is kept at least innerRadius, so the ring's inner
			// edge (diskRadius - innerRadius) never crosses the center.
			diskRadius = Mathf.Clamp (diskMeshRadiusUsed, innerRadius, diskMeshMaxRadius);
		}

		// The UV radius scales linearly with the mesh radius. With a max of 5, a radius of 2 and
		// diskUvMaxRadius 0.5, it is 0.5 * 0.4 = 0.2.
		float diskUvRadiusUsed = diskUvMaxRadius * Mathf.InverseLerp (0 , diskMeshMaxRadius , diskRadius);

		// With a zero radius both meshes stay cleared, but the mesh assignment, materials and
		// recalculation below still run.
		if(diskRadius > 0)
		{
			float innerRadiusForDisk = diskRadius - innerRadius;
			float outerRadiusForBorder = diskRadius + outerRadius;
			// The count is chosen so each rim arc is at most maxLengthOfCircleArc. A radius of 2
			// with an arc of 1 gives ceil(12.57) = 13, which is above the floor of 8.
			int numberOfSections = Mathf.Max (minNumberOfCircleSections, Mathf.CeilToInt(diskRadius  * 2 * Mathf.PI / maxLengthOfCircleArc));

			Vector3[] diskPoints = new Vector3[1 + numberOfSections];
			// Ring vertices come in pairs per section: even indices are on the inner circle and
			// odd indices on the outer circle.
			Vector3[] borderPoints = new Vector3[numberOfSections * 2];

			int[] diskTriangles = new int[numberOfSections * 3];
			int[] borderTriangles = new int[numberOfSections * 3 * 2];

			Vector2[] diskUVs = new Vector2[1 + numberOfSections];
			Vector2[] borderUVs = new Vector2[numberOfSections * 2];

			float angleBetweenPoints = Mathf.PI * 2 / numberOfSections;

			// Vertex 0 is the fan center. Rim vertex 1 at angle 0 on +x is set here, and the loop
			// fills angles 1 to n-1 into indices 2 to n.
			diskPoints [0] = Vector3.zero;
			diskUVs [0] = diskUvCenter;

			diskPoints [1] = new Vector3( 1 * diskRadius , 0 * 0 , 0 * diskRadius );
			diskUVs [1] = diskUvCenter + new Vector2 (1*  diskUvRadiusUsed, 0 * diskUvRadiusUsed);

			borderPoints [0] = new Vector3( 1 * innerRadiusForDisk ,  heightOfInnerPointsOfBorder, 0 * innerRadiusForDisk );
			borderUVs [0] = borderUvCenter + new Vector2(1 * borderUvInnerRadius, 0 * borderUvInnerRadius);
			borderPoints [1] = new Vector3( 1 *  outerRadiusForBorder , 0 , 0 *   outerRadiusForBorder);
			borderUVs [1] = borderUvCenter + new Vector2(1 * borderUvOuterRadius, 0 * borderUvOuterRadius);


			for(int i = 0; i < numberOfSections - 1; i ++)
			{
				Vector2 pointsPosition = new Vector2(Mathf.Cos (angleBetweenPoints * (i + 1)) , Mathf.Sin (angleBetweenPoints* (i+ 1)));

				// The disk negates the sine for z while the ring does not, so the two rims are
				// walked in opposite directions around the y axis.
				diskPoints [2 + i] = new Vector3( pointsPosition.x * diskRadius , 0 , - pointsPosition.y * diskRadius);
				diskUVs [2 + i] = diskUvCenter + new Vector2 (pointsPosition.x * diskUvRadiusUsed , pointsPosition.y * diskUvRadiusUsed);

				// Each fan triangle runs from the center to rim vertices i+1 and i+2.
				diskTriangles[i * 3 ] = 0;
				diskTriangles[i * 3 + 1] = 1 + i;
				diskTriangles[i * 3 + 2] = 1 + i + 1;

				borderPoints [2 + 2 * i] = new Vector3( pointsPosition.x * innerRadiusForDisk , heightOfInnerPointsOfBorder , pointsPosition.y * innerRadiusForDisk);
				borderUVs [2 + 2 * i] = borderUvCenter + new Vector2(pointsPosition.x * borderUvInnerRadius , pointsPosition.y * borderUvInnerRadius);
				borderPoints [2 + 2 * i + 1] = new Vector3( pointsPosition.x * outerRadiusForBorder , 0 , pointsPosition.y * outerRadiusForBorder);
				borderUVs [2 + 2 * i + 1] = borderUvCenter + new Vector2(pointsPosition.x * borderUvOuterRadius , pointsPosition.y * borderUvOuterRadius);

				// Each quad joins pair i (2i, 2i+1) to pair i+1 (2i+2, 2i+3) as two triangles. For
				// i = 0 this gives (0,2,1) and (2,3,1).
				borderTriangles [i * 6 + 0 ] = 2 + 2 * i - 2;
				borderTriangles [i * 6 + 1 ] = 2 + 2 * i + 0;
				borderTriangles [i * 6 + 2 ] = 2 + 2 * i - 1;
				borderTriangles [i * 6 + 3 ] = 2 + 2 * i + 0;
				borderTriangles [i * 6 + 4 ] = 2 + 2 * i + 1;
				borderTriangles [i * 6 + 5 ] = 2 + 2 * i - 1;

			}

			// The closing section joins the last rim vertex and the last ring pair back to the
			// first. With 13 sections the disk gets (0,13,1) and the ring gets (24,0,25) and
			// (0,1,25).
			int n = numberOfSections - 1;
			diskTriangles[n * 3 ] = 0;
			diskTriangles[n * 3 + 1] = 1 + n;
			diskTriangles[n * 3 + 2] = 1;

			borderTriangles [n * 6 + 0 ] = 0 +2 * n;
			borderTriangles [n * 6 + 1 ] = 0 ;
			borderTriangles [n * 6 + 2 ] = 0 + 2*n+ 1;
			borderTriangles [n * 6 + 3 ] = 0 + 0;
			borderTriangles [n * 6 + 4 ] = 0 + 1;
			borderTriangles [n * 6 + 5 ] = 0 + 2*n+ 1;


			// Vertices are assigned before triangles so every triangle index refers to an existing
			// vertex.
			diskMesh.vertices = diskPoints;
			diskMesh.uv = diskUVs;
			diskMesh.triangles = diskTriangles;

			borderMesh.vertices = borderPoints;
			borderMesh.uv = borderUVs;
			borderMesh.triangles = borderTriangles;

		}

		// sharedMesh is reassigned only when it differs, for example after a new Mesh was created
		// above.
		if(diskMeshFilter != null && diskMeshFilter.sharedMesh != diskMesh)
		{
			diskMeshFilter.sharedMesh = diskMesh;
		}
		if(borderMeshFilter != null && borderMeshFilter.sharedMesh != borderMesh)
		{
			borderMeshFilter.sharedMesh = borderMesh;
		}

		if(diskMeshRenderer != null)
		{
			diskMeshRenderer.sharedMaterial = diskMaterial;
		}

		if(borderMeshRenderer != null)
		{
			borderMeshRenderer.sharedMaterial = borderMaterial;
		}

		// Normals are derived from the triangle winding assigned above.
		diskMesh.RecalculateNormals();
		diskMesh.RecalculateBounds();
		diskMesh.Optimize();

		borderMesh.RecalculateNormals();
		borderMesh.RecalculateBounds();
		borderMesh.Optimize();


	}
}
