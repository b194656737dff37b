/*
 * Tests for the static DeviceInteractionManager API against host touches. They cover the begin,
 * hold and end phases, and cursor-over by a raycast from the main camera. They also cover tap
 * counts mapped to single and double clicks, pinch zoom from two fingers, and button rectangles in
 * fractions or pixels.
 */
using UnityEngine;
using Xunit;
using DIM = DeviceInteractionManager;

public class Job07_DeviceInteractionTests : EngineTest
{
	static Touch Finger(float x, float y, TouchPhase phase, int taps = 0, float dx = 0f) =>
		new Touch { position = new Vector2(x, y), phase = phase, tapCount = taps, deltaPosition = new Vector2(dx, 0f) };

	static void Frame(params Touch[] touches)
	{
		EngineHost.SetTouches(touches);
		EngineHost.RunFrame();
	}

	static GameObject Box(string name, Vector3 position, Vector3 size)
	{
		GameObject go = Inactive(name);
		go.transform.position = position;
		go.AddComponent<BoxCollider>().size = size;
		go.SetActive(true);
		return go;
	}

	static void Manager()
	{
		GameObject go = Inactive("DeviceInteractionManager");
		go.AddComponent<DIM>();
		go.SetActive(true);
	}

	[Fact]
	public void TouchOnAnObject_BeginHoldEnd_TapAndDoubleTap_CursorOverByRaycast()
	{
		// Camera 10 above the origin looking down, orthographic size 5 (76.8 px a unit); a unit cube at the origin over a 4x4 floor.
		GameObject cam = Inactive("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0f, 10f, 0f);
		cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		cam.AddComponent<Camera>().orthographic = true;
		cam.SetActive(true);
		GameObject cube = Box("cube", Vector3.zero, Vector3.one);
		GameObject floor = Box("floor", new Vector3(0f, -2f, 0f), new Vector3(4f, 1f, 4f));
		Manager();

		Frame(Finger(512f, 384f, TouchPhase.Began));
		Assert.True(DIM.BeginClic() && !DIM.HoldClic() && !DIM.EndClic());
		// OnCursorOver checks the first hit only, so the floor under the cube does not count.
		// OnCursorOverX accepts any object along the ray.
		Assert.True(DIM.OnCursorOver(cube) && !DIM.OnCursorOver(floor));
		Assert.True(DIM.OnCursorOverX(floor) && DIM.OnCursorOverX(cube));
		Assert.True(DIM.OnCursorOver(cube, 20f) && !DIM.OnCursorOver(cube, 5f));
		// The orthographic ray starts on the near plane, at y 9.7, as ConvertMouseToWorldPosition
		// shows. The cube top at y 0.5 is 9.2 away, so a 20 limit reaches it and a 5 limit does
		// not.
		Assert.Equal(9.2f, DIM.GetCursorRaycastHit().distance, 3);
		Assert.True((DIM.ConvertMouseToWorldPosition(new Vector2(512f + 76.8f, 384f)) - new Vector3(1f, 9.7f, 0f)).magnitude < 1e-3f);

		Frame(Finger(900f, 700f, TouchPhase.Moved));
		Assert.True(DIM.HoldClic() && !DIM.BeginClic());
		Assert.False(DIM.OnCursorOver(cube) || DIM.OnCursorOverX(floor));

		Frame(Finger(520f, 380f, TouchPhase.Stationary));
		Assert.True(DIM.HoldClic() && DIM.OnCursorOver(cube));
		Assert.False(DIM.ActionSimpleClicOnSameObject());

		// The touch began and ended over the cube with a tap count of 1, so this is a single click
		// on the same object.
		Frame(Finger(520f, 380f, TouchPhase.Ended, 1));
		Assert.True(DIM.EndClic() && DIM.ActionSimpleClicOnSameObject() && !DIM.ActionDoubleClicOnSameObject());
		Assert.True(DIM.OnCursorOver(cube) && !DIM.OnCursorOverX(cube));
		Assert.Equal(new Vector2(520f, 380f), DIM.GetCursorPosition());

		// A tap count of 2 gives a double click instead.
		Frame(Finger(520f, 380f, TouchPhase.Ended, 2));
		Assert.True(DIM.ActionDoubleClicOnSameObject() && !DIM.ActionSimpleClicOnSameObject());

		Frame();
		Assert.True(DIM.EndClic());
		Assert.False(DIM.OnCursorOver(cube) || DIM.ActionDoubleClicOnSameObject() || DIM.BeginClic());
		AssertNoErrors();
	}

	[Fact]
	public void PinchZoom_FromTheTwoFingersDistanceChange()
	{
		Manager();
		// The fingers' previous positions are 450 and 550. Their distance grows from 100 to 200,
		// which gives a zoom of 50. Moving back toward each other gives -50.
		Frame(Finger(400f, 384f, TouchPhase.Moved, dx: -50f), Finger(600f, 384f, TouchPhase.Moved, dx: 50f));
		Assert.Equal(50f, DIM.GetZoom(), 3);
		Assert.True(DIM.EndClic());
		Frame(Finger(400f, 384f, TouchPhase.Moved, dx: 50f), Finger(600f, 384f, TouchPhase.Moved, dx: -50f));
		Assert.Equal(-50f, DIM.GetZoom(), 3);
		// When one finger ends the zoom is 0, and the finger delta is the first finger's (-50, 0).
		Frame(Finger(400f, 384f, TouchPhase.Moved, dx: -50f), Finger(600f, 384f, TouchPhase.Ended, dx: 50f));
		Assert.Equal(0f, DIM.GetZoom());
		Assert.Equal(new Vector2(-50f, 0f), DIM.GetFingerDeltaPosition());
	}

	static void RectNear(Rect expected, Rect actual)
	{
		Assert.Equal(expected.x, actual.x, 3);
		Assert.Equal(expected.y, actual.y, 3);
		Assert.Equal(expected.width, actual.width, 3);
		Assert.Equal(expected.height, actual.height, 3);
	}

	[Fact]
	public void ButtonZones_FractionsOfTheScreen_FromTheFarSideWhenNegative_CursorInside()
	{
		Manager();
		// A negative value counts from the far side. -0.25 of 1024 gives x 768, and 0.1 and 0.2 of
		// 768 give y 76.8 and height 153.6. In pixels, -300 and -100 give 724 and 668.
		Rect corner = DIM.Vector4ToRect_LTWH(new Vector4(-0.25f, 0.1f, 0.25f, 0.2f));
		RectNear(new Rect(768f, 76.8f, 256f, 153.6f), corner);
		RectNear(new Rect(724f, 668f, 200f, 80f), DIM.Vector4ToRect_LTWH(new Vector4(-300f, -100f, 200f, 80f)));
		// The rectangle takes x from the second argument and y from the fourth. Width is first
		// minus second, and height is third minus fourth.
		RectNear(new Rect(5f, 8f, 5f, 12f), DIM.CreateButtonRectangle(10f, 5f, 20f, 8f));

		// InButtonZone measures y from the top of the screen. 100 becomes 668, outside 76.8 to
		// 230.4. The touch at 600 becomes 168, which is inside.
		Assert.False(DIM.InButtonZone(corner, new Vector2(900f, 100f)));
		Assert.False(DIM.InButtonZone(corner, new Vector2(700f, 600f)));
		Frame(Finger(900f, 600f, TouchPhase.Began));
		Assert.True(DIM.InButtonZone(corner));
	}
}
