/*
 * Tests for SmoothPathCircular and SmoothPathSegmented. The helpers build a radius-2 circle, a
 * 4-by-4 square with rounded corners, and bricks that carry a path value. Each test then places
 * bricks or samples positions, rotations and directions, and compares them with values worked out
 * by hand. Each helper recalculates the length or builds the segments before it returns, because
 * sampling reads the finished path. The last test builds a textured strip mesh from a path and
 * checks its vertices, uvs, winding and logged errors.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class Job04_SmoothPathTests : EngineTest
{
	const float PI = Mathf.PI;
	/// <summary>
	/// H is sqrt(0.5), about 0.7071: each nonzero component of a unit vector at 45 degrees.
	/// </summary>
	static readonly float H = Mathf.Sqrt(0.5f);

	static void Near(Vector3 expected, Vector3 actual, float tol = 1e-3f)
	{
		// The check passes when the two vectors are closer than tol, so small float drift from
		// trigonometry does not fail a test. The message prints both vectors to four decimals.
		Assert.True((expected - actual).magnitude < tol, "expected " + expected.ToString("F4") + " got " + actual.ToString("F4"));
	}

	// Circle of radius 2 around (1,0,3).
	static SmoothPathCircular Circle(bool lookTowardCenter = true)
	{
		GameObject center = new GameObject("center");
		center.transform.localPosition = new Vector3(1f, 0f, 3f);
		// Fields are set while the object is inactive, and the length (2 * pi * 2 = 4 * pi) is
		// recalculated before activation.
		GameObject go = Inactive("circle");
		SmoothPathCircular path = go.AddComponent<SmoothPathCircular>();
		path.circleCenter = center.transform;
		path.radius = 2f;
		path.lookTowardCenter = lookTowardCenter;
		path.RecalculatePathLength();
		go.SetActive(true);
		return path;
	}

	// Square of side 4 (nodes added out of name order, an inactive child left out), corners rounded with radius 1.
	static SmoothPathSegmented Square(float cornerRadius = 1f, bool closed = true)
	{
		GameObject go = Inactive("square");
		SmoothPathSegmented path = go.AddComponent<SmoothPathSegmented>();
		path.cornerRadius = cornerRadius;
		go.SetActive(true);
		// N0 is listed but made inactive below, and the others come in no particular order. The
		// segmented test expects the nodes N1, N2, N3, N4, so building must go by name and skip
		// inactive children.
		var corners = new[] { ("N3", new Vector3(4, 0, 4)), ("N1", Vector3.zero), ("N0", new Vector3(9, 0, 9)), ("N4", new Vector3(0, 0, 4)), ("N2", new Vector3(4, 0, 0)) };
		foreach (var (name, pos) in corners)
		{
			GameObject node = new GameObject(name);
			node.transform.parent = go.transform;
			node.transform.localPosition = pos;
			node.SetActive(name != "N0");
		}
		path.BuildNodesFromTransformChildren();
		if (!closed)
			path.nodes[3].isLinkedToNext = false;
		path.BuildPathSegmentsFromNodes();
		return path;
	}

	static Brick_Base Brick(float pathPosition, bool withRigidbody = false)
	{
		GameObject go = Inactive("brick");
		Brick_Base brick = go.AddComponent<Brick_Base>();
		if (withRigidbody)
			go.AddComponent<Rigidbody>();
		go.SetActive(true);
		// pathPosition is the value the path later places the brick at, and sorts it by.
		brick.Init(null, 0, pathPosition);
		return brick;
	}

	[Fact]
	public void SmoothPathTest_MovesItsTransformAlongTheCircleOverTime()
	{
		SmoothPathCircular path = Circle();
		GameObject mover = new GameObject("mover");
		GameObject go = Inactive("test");
		SmoothPathTest test = go.AddComponent<SmoothPathTest>();
		test.testTransform = mover.transform;
		test.smoothPath = path;
		test.moveSpeed = PI;
		go.SetActive(true);

		// Four frames of 0.25 s at speed pi cover pi, a quarter of the 4 * pi circumference. The
		// mover goes from value 0 at (3,0,3) to (1,0,5), then on to (-1,0,3).
		EngineHost.RunFrames(4, 0.25f);
		Near(new Vector3(1f, 0f, 5f), mover.transform.localPosition);
		EngineHost.RunFrames(4, 0.25f);
		Near(new Vector3(-1f, 0f, 3f), mover.transform.localPosition);
		Assert.Equal(4f * PI, path.pathLength, 4);
		AssertNoErrors();
	}

	[Fact]
	public void Circular_PlacesSortedElementsWithOffset_FacingCenterAndGivesTravelDirection()
	{
		SmoothPathCircular path = Circle();
		Brick_Base a = Brick(PI), b = Brick(0f);
		var bricks = new List<Brick_Base> { a, b };
		// The bricks go in as a then b, and the call sorts the list by path value, so b (0) comes
		// first. Both values are shifted by pi / 2. On radius 2 that is pi / 4 of angle, which
		// puts b at center + 2 * (H, 0, H).
		path.ApplyPathToTransformForValues(bricks, PI / 2f);

		Assert.Same(b, bricks[0]);
		Near(new Vector3(1f - Mathf.Sqrt(2f), 0f, 3f + Mathf.Sqrt(2f)), a.transform.localPosition);
		Near(new Vector3(1f + Mathf.Sqrt(2f), 0f, 3f + Mathf.Sqrt(2f)), b.transform.localPosition);
		// With lookTowardCenter set, b's forward points back at the center, and its travel
		// direction is the counter-clockwise tangent (-H, 0, H).
		Near(new Vector3(-H, 0f, -H), b.transform.localRotation * Vector3.forward);
		Near(new Vector3(-H, 0f, H), path.GetPositiveDirectionVector(b, PI / 2f).normalized);
		Near(new Vector3(0f, 0f, 1f), path.GetPositiveDirectionVector(0f).normalized);

		List<Vector3> positions = path.GetLocalPositionsForValues(new[] { 0f, PI });
		Near(new Vector3(3f, 0f, 3f), positions[0]);
		Near(new Vector3(1f, 0f, 5f), positions[1]);
		Near(new Vector3(-1f, 0f, 0f), path.GetLocalRotationsForValues(new[] { 0f })[0] * Vector3.forward);
	}

	[Fact]
	public void Circular_MovesRigidbodiesFacingOutward_AndDoesNothingWithoutCenterOrRadius()
	{
		SmoothPathCircular path = Circle(lookTowardCenter: false);
		Brick_Base brick = Brick(0f, withRigidbody: true);
		path.ApplyPathToRigidbodiesForValues(new List<Brick_Base> { brick });
		Near(new Vector3(3f, 0f, 3f), brick.GetRigidbody().position);
		// With lookTowardCenter false, the rigidbody at value 0 faces away from the center, along
		// +x.
		Near(new Vector3(1f, 0f, 0f), brick.GetRigidbody().rotation * Vector3.forward);

		// With radius 0, neither apply call moves the brick, and the direction falls back to
		// Vector3.forward. With no center, positions come back as zero.
		path.radius = 0f;
		brick.transform.position = new Vector3(7f, 7f, 7f);
		path.ApplyPathToTransformForValues(new List<Brick_Base> { brick });
		path.ApplyPathToRigidbodiesForValues(new List<Brick_Base> { brick });
		Near(new Vector3(7f, 7f, 7f), brick.transform.position);
		Near(Vector3.forward, path.GetPositiveDirectionVector(1f));
		path.radius = 2f;
		path.circleCenter = null;
		Near(Vector3.zero, path.GetLocalPositionsForValues(new[] { 1f })[0]);
	}

	[Fact]
	public void Segmented_RoundsCornersOfTheNodes_PositionsRotationsAndDirectionsInInputOrder()
	{
		SmoothPathSegmented path = Square();

		Assert.Equal(new[] { "N1", "N2", "N3", "N4" }, path.nodes.ConvertAll(n => n.nodeTransform.name));
		// The 8 segments are 4 straight sides and 4 corner arcs. Each side keeps 2 of its 4 units
		// and each arc adds pi / 2, so the length is 8 + 2 * pi.
		Assert.Equal(8, path.pathSegments.Count);
		Assert.Equal(8f + 2f * PI, path.pathLength, 3);
		float c = 1f - H;
		// The path starts at (0,0,1), where the first corner arc begins. pi / 2 + 1 is 1 unit into
		// the bottom side, at (2,0,0). -1 wraps back onto the left side, at (0,0,2). pi / 4 is
		// halfway round the arc centered at (1,0,1). 2 + 3 * pi / 4 is halfway round the arc at
		// (3,0,1).
		List<Vector3> positions = path.GetLocalPositionsForValues(new[] { PI / 2f + 1f, -1f, PI / 4f, 2f + 3f * PI / 4f });
		Near(new Vector3(2f, 0f, 0f), positions[0]);
		Near(new Vector3(0f, 0f, 2f), positions[1]);
		Near(new Vector3(c, 0f, c), positions[2]);
		Near(new Vector3(4f - c, 0f, c), positions[3]);

		List<Quaternion> rotations = path.GetLocalRotationsForValues(new[] { PI / 4f, PI / 2f + 1f });
		// Rotations face a quarter turn left of the travel direction, toward the inside of the
		// square. Travel along +x gives a forward of +z.
		Near(new Vector3(H, 0f, H), rotations[0] * Vector3.forward);
		Near(new Vector3(0f, 0f, 1f), rotations[1] * Vector3.forward);
		Near(new Vector3(H, 0f, -H), path.GetPositiveDirectionVector(PI / 4f));
		Near(new Vector3(1f, 0f, 0f), path.GetPositiveDirectionVector(PI / 2f + 1f));
	}

	[Fact]
	public void Segmented_PlacesElementsWithAnOffsetThatWrapsAroundThePath()
	{
		SmoothPathSegmented path = Square();
		Brick_Base first = Brick(1f, true), last = Brick(path.pathLength - 0.5f, true);
		Vector3 onFirstCorner = new Vector3(1f - Mathf.Cos(0.5f), 0f, 1f - Mathf.Sin(0.5f));
		// The offset of 1 moves first to value 2, which is pi / 2 - 2 past the arc end at x 1, so
		// x = 3 - pi / 2. It moves last past the end and wraps it to 0.5, 0.5 rad into the first
		// arc.
		path.ApplyPathToTransformForValues(new List<Brick_Base> { last, first }, 1f);
		Near(new Vector3(3f - PI / 2f, 0f, 0f), first.transform.localPosition);
		Near(onFirstCorner, last.transform.localPosition);

		// The positions are zeroed so the rigidbody check cannot pass on poses left over from the
		// transform call.
		last.transform.position = first.transform.position = Vector3.zero;
		path.ApplyPathToRigidbodiesForValues(new List<Brick_Base> { last, first }, 1f);
		Near(new Vector3(3f - PI / 2f, 0f, 0f), first.GetRigidbody().position);
		Near(onFirstCorner, last.GetRigidbody().position);
	}

	[Fact]
	public void Segmented_SharpCornersWithoutRadius_OpenPathWhenLastNodeIsNotLinked()
	{
		SmoothPathSegmented sharp = Square(cornerRadius: 0f);
		Assert.Equal(16f, sharp.pathLength, 4);
		// With no rounding the path is the 16-unit square from N1. Value 5 is 1 unit up the side
		// from N2, at (4,0,1).
		Near(new Vector3(4f, 0f, 1f), sharp.GetLocalPositionsForValues(new[] { 5f })[0]);

		SmoothPathSegmented open = Square(closed: false);
		Assert.Equal(8f + PI, open.pathLength, 3);
		// The last sample is taken just short of the length, so it stays on the path and ends at
		// N4.
		List<Vector3> positions = open.GetLocalPositionsForValues(new[] { 0f, open.pathLength - 0.0001f });
		Near(Vector3.zero, positions[0]);
		Near(new Vector3(0f, 0f, 4f), positions[1]);
	}

	[Fact]
	public void Segmented_OnEnableSumsTheLengthsOfTheSegmentsItWasGiven()
	{
		var first = ScriptableObject.CreateInstance<SmoothPath_LinearPathSegment>();
		// A 3-unit straight along +x, then a quarter arc around (3,0,1) from (3,0,0) to (4,0,1).
		// The first Init point is 1 away from the other two, so the arc is pi / 2 long. Enabling
		// sums 3 + pi / 2.
		first.Init(3f, Vector3.zero, Vector3.right);
		var second = ScriptableObject.CreateInstance<SmoothPath_CircularPathSegment>();
		second.Init(new Vector3(3f, 0f, 1f), new Vector3(3f, 0f, 0f), new Vector3(4f, 0f, 1f));
		GameObject go = Inactive("path");
		SmoothPathSegmented path = go.AddComponent<SmoothPathSegmented>();
		path.pathSegments = new List<SmoothPath_PathSegment> { first, second };
		go.SetActive(true);

		Assert.Equal(3f + PI / 2f, path.pathLength, 4);
		Near(new Vector3(3f + H, 0f, 1f - H), path.GetLocalPositionsForValues(new[] { 3f + PI / 4f })[0]);

		// a half circle keeps its radius halfway
		var half = ScriptableObject.CreateInstance<SmoothPath_CircularPathSegment>();
		half.Init(Vector3.zero, Vector3.right, -Vector3.right);
		Assert.Equal(PI, half.pathLength, 4);
		Assert.Equal(1f, half.GetLocalPositionForValue(PI / 2f).magnitude, 4);
	}

	[Fact]
	public void Rigidbodies_OnPathsUnderAMovedParent_TakeThePoseTheirTransformsTake()
	{
		Transform wall = new GameObject("wall").transform;
		wall.position = new Vector3(10f, 2f, 0f);
		wall.rotation = Quaternion.Euler(0f, 90f, 0f);
		SmoothPathCircular circle = Circle();
		SmoothPathSegmented square = Square();
		// Both paths and all bricks go under a parent that is moved and turned 90 degrees, so the
		// rigidbody placement has to give the same world pose as the transform placement.
		circle.circleCenter.parent = square.transform.parent = wall;
		circle.circleCenter.localPosition = new Vector3(1f, 0f, 3f);
		square.transform.localPosition = Vector3.zero;
		square.transform.localRotation = Quaternion.identity;
		foreach (SmoothPath path in new SmoothPath[] { circle, square })
		{
			// t are transform-only bricks and r are rigidbody bricks, at the same two path values.
			Brick_Base[] t = { Brick(PI / 4f), Brick(PI / 2f + 1f) }, r = { Brick(PI / 4f, true), Brick(PI / 2f + 1f, true) };
			for (int i = 0; i < 2; i++)
				t[i].transform.parent = r[i].transform.parent = wall;
			path.ApplyPathToTransformForValues(new List<Brick_Base>(t));
			path.ApplyPathToRigidbodiesForValues(new List<Brick_Base>(r));
			for (int i = 0; i < 2; i++)
			{
				Near(t[i].transform.position, r[i].transform.position);
				Near(t[i].transform.rotation * Vector3.forward, r[i].transform.rotation * Vector3.forward);
			}
		}
	}

	[Fact]
	public void Textured2DPath_BuildsAStripAlongThePath()
	{
		SmoothPathCircular path = Circle();
		path.circleCenter.localPosition = Vector3.zero;
		GameObject go = Inactive("strip");
		MeshFilter filter = go.AddComponent<MeshFilter>();
		SmoothTextured2DPath strip = go.AddComponent<SmoothTextured2DPath>();
		strip.smoothPath = path;
		strip.pathMeshFilter = filter;
		strip.textureMeshRatio = 0.5f;
		go.SetActive(true);

		// The circle now has radius 2 around the origin. Each pair is an inner and an outer vertex
		// at radius 1.5 and 2.5. For length pi, the five pairs end a quarter turn round, at
		// (0,0,1.5) and (0,0,2.5).
		strip.BuildPathMesh(PI);
		Mesh mesh = filter.sharedMesh;
		Vector3[] v = mesh.vertices;
		Assert.Equal(10, v.Length);
		Near(new Vector3(1.5f, 0f, 0f), v[0]);
		Near(new Vector3(2.5f, 0f, 0f), v[1]);
		Near(new Vector3(0f, 0f, 1.5f), v[8]);
		Near(new Vector3(0f, 0f, 2.5f), v[9]);
		// u is the path value times textureMeshRatio (pi * 0.5), and v is 1 on the outer edge.
		Assert.Equal(new Vector2(PI * 0.5f, 1f), mesh.uv[9]);
		Assert.Equal(new[] { 0, 1, 2, 1, 3, 2 }, mesh.triangles[0..6]);

		// returnedNormals flips the winding of each triangle. The complete build adds a closing
		// pair equal to the first pair, giving 28 vertices, against 26 for the plain build.
		strip.returnedNormals = true;
		strip.BuildPathMeshComplete();
		v = filter.sharedMesh.vertices;
		Assert.Equal(28, v.Length);
		Near(v[0], v[26]);
		Assert.Equal(new[] { 0, 2, 1, 1, 2, 3 }, filter.sharedMesh.triangles[0..6]);
		strip.BuildPathMesh();
		Assert.Equal(26, filter.sharedMesh.vertexCount);

		// On a segmented path the closing pair keeps the path's end as its u: the offsets come back as given.
		strip.smoothPath = Square();
		strip.BuildPathMeshComplete();
		Assert.Equal(strip.smoothPath.pathLength * 0.5f, filter.sharedMesh.uv[^1].x);

		// A null path or a null filter logs the exact messages checked below.
		strip.smoothPath = null;
		strip.BuildPathMesh();
		strip.pathMeshFilter = null;
		strip.BuildPathMeshComplete();
		Assert.Equal(new[] { "smoothPath is null", "pathMeshFilter is null" }, EngineHost.Errors);
	}
}
