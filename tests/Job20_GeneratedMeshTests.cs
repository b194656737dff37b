/*
 * Builds meshes through the mesh-generating components and checks shape and size with two
 * measures. UpArea gives the area seen from above and Volume the enclosed volume, so winding and
 * size are checked without listing every vertex. The disk tests read the section count from vertex
 * counts: one centre plus one rim vertex per section inside, and two vertices per section on the
 * border. The hexagon tests rebuild one Mesh object through private builder methods, and the wave
 * test follows vertex heights over time.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class Job20_GeneratedMeshTests : EngineTest
{
	static MeshFilter Part(string name, Transform parent, out MeshRenderer renderer)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		renderer = go.AddComponent<MeshRenderer>();
		return go.AddComponent<MeshFilter>();
	}

	static float RadiusXZ(Vector3 v) => new Vector2(v.x, v.z).magnitude;

	// Sum of the triangles' areas seen from above, counted positive when a triangle faces up.
	static float UpArea(Mesh m)
	{
		// Half the y component of the cross product of two edges is the signed area of the
		// triangle's shadow on the XZ plane.
		Vector3[] v = m.vertices;
		int[] t = m.triangles;
		float sum = 0f;
		for (int i = 0; i < t.Length; i += 3)
			sum += Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]).y * 0.5f;
		return sum;
	}

	// Volume enclosed by a closed mesh whose faces all point outwards.
	static float Volume(Mesh m)
	{
		// Each triangle forms a tetrahedron with the origin, and its signed volume is the triple
		// product divided by six; over a closed mesh the parts outside cancel, so the origin need
		// not lie inside.
		Vector3[] v = m.vertices;
		int[] t = m.triangles;
		float sum = 0f;
		for (int i = 0; i < t.Length; i += 3)
			sum += Vector3.Dot(v[t[i]], Vector3.Cross(v[t[i + 1]], v[t[i + 2]])) / 6f;
		return sum;
	}

	static DynamicDiskWithBorderMesh Disk(out GameObject go)
	{
		go = Inactive("disk");
		DynamicDiskWithBorderMesh disk = go.AddComponent<DynamicDiskWithBorderMesh>();
		disk.diskMeshFilter = Part("inside", go.transform, out disk.diskMeshRenderer);
		disk.borderMeshFilter = Part("border", go.transform, out disk.borderMeshRenderer);
		disk.diskMaterial = new Material((Shader)null);
		disk.borderMaterial = new Material((Shader)null);
		return disk;
	}

	[Fact]
	public void DiskWithBorder_IsBuiltEachFrameAtTheRadiusSet()
	{
		DynamicDiskWithBorderMesh disk = Disk(out GameObject go);
		// With this component present the disk is expected to be rebuilt on each frame, so a later
		// change of diskMeshRadiusUsed shows after one RunFrame.
		go.AddComponent<DynamicDiskWithBorderMesh_RunInEditor>();
		go.SetActive(true);
		EngineHost.RunFrame();

		Mesh inside = disk.diskMeshFilter.sharedMesh, border = disk.borderMeshFilter.sharedMesh;
		// Radius 2 gives 13 sections: a centre vertex plus 13 rim vertices, with one triangle per
		// section.
		Assert.Equal(14, inside.vertexCount);
		Assert.Equal(13 * 3, inside.triangles.Length);
		Assert.Equal(Vector3.zero, inside.vertices[0]);
		Assert.All(inside.vertices.Skip(1), v => { Assert.Equal(2f, RadiusXZ(v), 4); Assert.Equal(0f, v.y); });
		Assert.All(inside.uv.Skip(1), uv => Assert.Equal(0.2f, (uv - new Vector2(0.5f, 0.5f)).magnitude, 4));
		// Each of the 13 triangles covers 0.5 × r² × sin(2π/13), with r² = 4.
		Assert.Equal(0.5f * 13 * 4 * Mathf.Sin(2 * Mathf.PI / 13), UpArea(inside), 3);

		Vector3[] b = border.vertices;
		Assert.Equal(26, b.Length);
		Assert.Equal(13 * 6, border.triangles.Length);
		// Border vertices alternate between rings. The inner ring sits at 2 − 0.3 and 0.01 high,
		// and the outer ring at 2 + 0.3 on the ground.
		for (int i = 0; i < 26; i += 2)
		{
			Assert.Equal(1.7f, RadiusXZ(b[i]), 4);
			Assert.Equal(0.01f, b[i].y);
			Assert.Equal(2.3f, RadiusXZ(b[i + 1]), 4);
			Assert.Equal(0f, b[i + 1].y);
		}
		Assert.Equal(0.5f * 13 * (2.3f * 2.3f - 1.7f * 1.7f) * Mathf.Sin(2 * Mathf.PI / 13), UpArea(border), 3);
		Assert.All(inside.normals.Concat(border.normals), n => Assert.True(n.y > 0.99f));
		Assert.Same(disk.diskMaterial, disk.diskMeshRenderer.sharedMaterial);
		Assert.Same(disk.borderMaterial, disk.borderMeshRenderer.sharedMaterial);

		disk.diskMeshRadiusUsed = 4f;
		EngineHost.RunFrame();
		inside = disk.diskMeshFilter.sharedMesh;
		// Radius 4 doubles the sections to 26, giving 27 vertices; border vertex 4 is an inner one
		// at 4 − 0.3.
		Assert.Equal(27, inside.vertexCount);
		Assert.Equal(4f, RadiusXZ(inside.vertices[5]), 4);
		Assert.Equal(3.7f, RadiusXZ(disk.borderMeshFilter.sharedMesh.vertices[4]), 4);
		AssertNoErrors();

		// A missing border filter is reported by name in the error log on the next frame.
		disk.borderMeshFilter = null;
		EngineHost.RunFrame();
		Assert.Contains("borderMeshFilter is null", EngineHost.Errors);
	}

	[Theory]
	[InlineData(false, 10f, 5f, 4.7f, 5.3f, 32)]
	[InlineData(false, 0.1f, 0.3f, 0f, 0.6f, 8)]
	[InlineData(true, 2f, 2f, 1.4f, 2.6f, 13)]
	[InlineData(true, 0f, 0f, 0f, 0f, 0)]
	public void DiskWithBorder_ClampsTheRadiusAndSizesTheBorder(bool relative, float asked, float radius, float inner, float outer, int sections)
	{
		DynamicDiskWithBorderMesh disk = Disk(out GameObject go);
		disk.borderMeshUseRelativeSizeToDiskRadius = relative;
		go.SetActive(true);
		// SetDiskSize builds both meshes at once, with no frame run. In absolute mode 10 is
		// clamped to 5 (32 sections, border ±0.3), and 0.1 is raised to 0.3 with the inner ring
		// held at 0. In relative mode radius 2 gets a border of ±0.6, and 0 gives empty meshes
		// with no centre vertex either.
		disk.SetDiskSize(asked);

		Mesh inside = disk.diskMeshFilter.sharedMesh, border = disk.borderMeshFilter.sharedMesh;
		Assert.Equal(sections == 0 ? 0 : sections + 1, inside.vertexCount);
		Assert.Equal(sections * 2, border.vertexCount);
		if (sections > 0)
		{
			// Index 1 is the first rim vertex, which lies on the positive x axis.
			Assert.Equal(radius, inside.vertices[1].x, 4);
			Assert.Equal(inner, border.vertices[0].x, 4);
			Assert.Equal(outer, border.vertices[1].x, 4);
		}
		AssertNoErrors();
	}

	static void ContextMenu(ScriptedMeshBuilder builder, string method)
		=> typeof(ScriptedMeshBuilder).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(builder, null);

	[Fact]
	public void ScriptedMeshBuilder_BuildsFlatAndClosedHexagons()
	{
		ScriptedMeshBuilder builder = new GameObject("builder").AddComponent<ScriptedMeshBuilder>();
		// This first call has no mesh to build on and only logs a warning.
		ContextMenu(builder, "CreateHexagoneMesh");
		Assert.Contains(EngineHost.Log, e => e.type == LogType.Warning && e.message == "meshToBuildOn is not set. Can't build the mesh.");

		Mesh mesh = builder.meshToBuildOn = new Mesh();
		float hexArea = 1.5f * Mathf.Sqrt(3f);
		ContextMenu(builder, "CreateHexagoneMesh");
		Vector3[] v = mesh.vertices;
		// A centre and six rim vertices at distance 1, with sides of length 1, make a regular
		// hexagon of area 1.5√3.
		Assert.Equal(7, v.Length);
		Assert.Equal(18, mesh.triangles.Length);
		for (int i = 1; i <= 6; i++)
		{
			Assert.Equal(1f, v[i].magnitude, 4);
			Assert.Equal(1f, Vector3.Distance(v[i], v[i % 6 + 1]), 4);
		}
		Assert.Equal(hexArea, UpArea(mesh), 4);
		Assert.All(mesh.normals, n => Assert.True(n.y > 0.99f));

		// The same Mesh is rebuilt in place with 7 top and 7 bottom vertices and 24 triangles: 6
		// on top, 6 below and 12 on the sides. The bounds span y 0..1, x ±√3/2 and z ±1, so the
		// corners point along z and the volume is the area times a height of 1.
		ContextMenu(builder, "CreateVolumicHexagoneMesh");
		Assert.Equal(14, mesh.vertexCount);
		Assert.Equal(72, mesh.triangles.Length);
		Assert.Equal(new Vector3(0f, 0.5f, 0f), mesh.bounds.center);
		Assert.Equal(Mathf.Sqrt(3f), mesh.bounds.size.x, 4);
		Assert.Equal(new Vector2(1f, 2f), new Vector2(mesh.bounds.size.y, mesh.bounds.size.z));
		Assert.Equal(hexArea, Volume(mesh), 4);
		Assert.True(mesh.normals[0].y > 0.99f && mesh.normals[7].y < -0.99f);

		// Lowering the bottom to −0.5 keeps the top at 1, so the prism is 1.5 high and its volume
		// 1.5 times the area.
		builder.hexagone3D_BottomAltitude = -0.5f;
		ContextMenu(builder, "CreateGenericHexagonalVolumeMesh");
		Assert.Equal(-0.5f, mesh.bounds.min.y, 4);
		Assert.Equal(1f, mesh.bounds.max.y, 4);
		Assert.Equal(hexArea * 1.5f, Volume(mesh), 4);
		AssertNoErrors();
	}

	[Fact]
	public void Wave_MovesTheVerticesOverTimeAndStopsWhenDisabled()
	{
		Mesh original = new Mesh { vertices = new[] { new Vector3(0, 0, 0), new Vector3(5, 0, 0), new Vector3(10, 0, 1) }, triangles = new[] { 0, 1, 2 } };
		GameObject go = Inactive("water");
		MeshFilter filter = go.AddComponent<MeshFilter>();
		filter.sharedMesh = original;
		WaveAnimationOnMeshVertices wave = go.AddComponent<WaveAnimationOnMeshVertices>();
		wave.filter = filter;
		wave.waveVector = new Vector3(0, 2, 0);
		go.SetActive(true);

		// Thirty frames of 0.05 s reach a time of 1.5. The expected phases 1.5, 0.5 and −0.5 at x
		// = 0, 5 and 10 fall by one for every five units of x in this data, and only y moves.
		EngineHost.RunFrames(30, 0.05f);
		Vector3[] v = filter.sharedMesh.vertices;
		// The filter ends up with a new mesh, while the original keeps its flat vertices.
		Assert.NotSame(original, filter.sharedMesh);
		Assert.Equal(2f * Mathf.Sin(1.5f), v[0].y, 4);
		Assert.Equal(2f * Mathf.Sin(0.5f), v[1].y, 4);
		Assert.Equal(2f * Mathf.Sin(-0.5f), v[2].y, 4);
		Assert.Equal(new Vector2(10, 1), new Vector2(v[2].x, v[2].z));
		Assert.All(original.vertices, p => Assert.Equal(0f, p.y));

		wave.enabled = false;
		EngineHost.RunFrames(10, 0.05f);
		// While the component is disabled the vertices stay exactly as they were.
		Assert.Equal(v, filter.sharedMesh.vertices);

		// a new mesh taken while the wave runs
		wave.enabled = true;
		filter.sharedMesh = new Mesh { vertices = new[] { new Vector3(0, 3, 0) } };
		// After ResetCachedOriginalMesh the wave works from the new mesh. Time kept running
		// through the ten disabled frames, so one more frame gives a phase of 1.5 + 0.5 + 0.05 =
		// 2.05, added to the vertex's own height of 3.
		wave.ResetCachedOriginalMesh();
		EngineHost.RunFrame(0.05f);
		Assert.Equal(3f + 2f * Mathf.Sin(2.05f), filter.sharedMesh.vertices[0].y, 4);
		AssertNoErrors();
	}
}
