/*
 * Tests for HorizontalSliderInput, ScreenBorderSliderInput and CircularSliderInput. Each frame
 * sets touches, runs the host, then calls UpdateDeltaInputs, in the order a game manager reads the
 * slider. The tests check the input flags, cursor, delta values, deltaTime, input zones, reversal
 * and positive-drag angles. The screen is 1024x768 throughout.
 */
using UnityEngine;
using Xunit;

public class Job05_SliderInputTests : EngineTest
{
	static T Slider<T>(System.Action<T> setup = null) where T : SliderInput
	{
		GameObject go = Inactive(typeof(T).Name);
		T slider = go.AddComponent<T>();
		// setup runs while the object is still inactive, before SetActive.
		setup?.Invoke(slider);
		go.SetActive(true);
		return slider;
	}

	static Touch Finger(float x, float y, TouchPhase phase, float dx = 0f, float dy = 0f, float dt = 0f, int id = 0)
	{
		return new Touch { position = new Vector2(x, y), phase = phase, deltaPosition = new Vector2(dx, dy), deltaTime = dt, fingerId = id };
	}

	// The frame a game manager reads the slider in (WallBreaker_GameModeManager.Update calls UpdateDeltaInputs).
	static void Frame(SliderInput slider, params Touch[] touches)
	{
		EngineHost.SetTouches(touches);
		EngineHost.RunFrame(0.1f);
		slider.UpdateDeltaInputs();
	}

	[Fact]
	public void HorizontalSlider_DragAlongTheBottomGivesTheHorizontalDelta_FirstAndLastFrames()
	{
		// The bottom border is 0.25 of 768, so touches below y 192 count.
		HorizontalSliderInput slider = Slider<HorizontalSliderInput>(s => s.borderSizeFromBottom = 0.25f);

		Frame(slider, Finger(100f, 50f, TouchPhase.Began));
		Assert.True(slider.hasInput && slider.isFirstFrameOfInput);
		Assert.Equal(0f, slider.deltaSliderValue);
		Assert.Equal(new Vector2(100f, 50f), slider.cursorPosition);

		Frame(slider, Finger(130f, 60f, TouchPhase.Moved));
		Assert.False(slider.isFirstFrameOfInput);
		// The delta is the x change from 100 to 130, and deltaTime is the 0.1 s frame.
		Assert.Equal(30f, slider.deltaSliderValue, 3);
		Assert.Equal(0.1f, slider.deltaTime, 5);
		// A second read in the same frame, with a new touch, keeps the first frame's delta of 30.
		EngineHost.SetTouches(Finger(500f, 60f, TouchPhase.Moved));
		slider.UpdateDeltaInputs();
		Assert.Equal(30f, slider.deltaSliderValue, 3);

		// y 300 is above the 192 px border, so the drag gives 0.
		Frame(slider, Finger(150f, 300f, TouchPhase.Moved));
		Assert.Equal(0f, slider.deltaSliderValue);
		Frame(slider, Finger(150f, 300f, TouchPhase.Ended));
		Assert.True(!slider.hasInput && slider.isLastFrameOfInput);
		Frame(slider);
		Assert.False(slider.hasInput || slider.isLastFrameOfInput || slider.isFirstFrameOfInput);
		AssertNoErrors();
	}

	[Fact]
	public void ScreenBorder_FollowsTheFirstTouchInItsZone_UsingTheTouchDeltasWhenAsked()
	{
		// relyOnInputTouchValue makes the delta and deltaTime come from Touch.deltaPosition and
		// deltaTime, not from the position change and the frame time.
		ScreenBorderSliderInput slider = Slider<ScreenBorderSliderInput>(s => { s.borderSize = new Vector2(0.1f, 0.1f); s.relyOnInputTouchValue = true; });

		// The first touch is at the screen center, outside the 10% borders. The second lies in the
		// right border, so the slider follows that one.
		Frame(slider, Finger(512f, 384f, TouchPhase.Began), Finger(1000f, 300f, TouchPhase.Began, id: 1));
		Assert.Equal(new Vector2(1000f, 300f), slider.cursorPosition);
		Frame(slider, Finger(512f, 384f, TouchPhase.Moved, 50f, 50f), Finger(1000f, 312f, TouchPhase.Moved, 0f, 12f, 0.05f, 1));
		// On the right border the delta is the y component of deltaPosition, 12.
		Assert.Equal(12f, slider.deltaSliderValue, 3);
		Assert.Equal(0.05f, slider.deltaTime, 5);

		// The first finger lifts: the touches shrink to the followed one, still followed.
		Frame(slider, Finger(512f, 384f, TouchPhase.Ended), Finger(1000f, 320f, TouchPhase.Moved, 0f, 8f, 0.05f, 1));
		Frame(slider, Finger(1000f, 330f, TouchPhase.Moved, 0f, 10f, 0.05f, 1));
		Assert.True(slider.hasInput);
		Assert.Equal(new Vector2(1000f, 330f), slider.cursorPosition);
		Assert.Equal(10f, slider.deltaSliderValue, 3);
	}

	// Screen 1024x768, borders of 10%: 102 px left/right, 77 px bottom/top. Counter-clockwise drags are positive.
	[Theory]
	[InlineData(512f, 20f, true, 10f, 0f)]
	[InlineData(1000f, 400f, true, 5f, 90f)]
	[InlineData(512f, 750f, true, -10f, 180f)]
	[InlineData(20f, 400f, true, -5f, 270f)]
	[InlineData(51f, 38.5f, true, 5f, 315f)]
	[InlineData(973f, 729.5f, true, -5f, 135f)]
	[InlineData(512f, 384f, false, 0f, 0f)]
	public void ScreenBorder_ZoneDeltaAndAngleOnEachBorderAndCorner(float x, float y, bool inZone, float delta, float angle)
	{
		ScreenBorderSliderInput slider = Slider<ScreenBorderSliderInput>(s => s.borderSize = new Vector2(0.1f, 0.1f));
		Vector2 p = new Vector2(x, y);

		Assert.Equal(inZone, slider.IsInInputZone(p));
		Assert.Equal(delta, slider.GetDeltaSliderValueForInputs(p, new Vector2(10f, 5f)), 3);
		if (inZone)
			Assert.Equal(angle, slider.GetInputAngleForPositiveDelta(p), 2);
		// reverseInput negates the delta and turns the angle by 180 degrees.
		slider.reverseInput = true;
		Assert.Equal(-delta, slider.GetDeltaSliderValueForInputs(p, new Vector2(10f, 5f)), 3);
		if (inZone)
			Assert.Equal((angle + 180f) % 360f, slider.GetInputAngleForPositiveDelta(p), 2);
	}

	[Fact]
	public void ScreenBorder_ZoneGivenInPixelsAndOnlyOnSomeBorders()
	{
		ScreenBorderSliderInput slider = Slider<ScreenBorderSliderInput>(s =>
		{
			// The zone spans x 100 to 500 and y 50 to 350. With top and left off, only the 30 px
			// strip above y 50 and the 20 px strip left of x 500 count.
			s.screenZoneTopLeft = new Vector2(100f, 50f);
			s.screenZoneWidthHeight = new Vector2(400f, 300f);
			s.borderSize = new Vector2(20f, 30f);
			s.useBorder_Top = s.useBorder_Left = false;
		});

		Assert.True(slider.IsInInputZone(new Vector2(300f, 60f)));
		Assert.True(slider.IsInInputZone(new Vector2(490f, 200f)));
		Assert.False(slider.IsInInputZone(new Vector2(300f, 340f)));
		Assert.False(slider.IsInInputZone(new Vector2(105f, 200f)));
		Assert.False(slider.IsInInputZone(new Vector2(300f, 40f)));
		// On the right border the delta is the y of (3, 7).
		Assert.Equal(7f, slider.GetDeltaSliderValueForInputs(new Vector2(490f, 200f), new Vector2(3f, 7f)), 3);
	}

	// Camera 10 above the origin looking down, orthographic size 5: 76.8 px a world unit, the origin at the screen center.
	static Camera TopCamera()
	{
		GameObject go = Inactive("Main Camera");
		go.tag = "MainCamera";
		go.transform.position = new Vector3(0f, 10f, 0f);
		go.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		Camera camera = go.AddComponent<Camera>();
		camera.orthographic = true;
		go.SetActive(true);
		return camera;
	}

	/// <summary>
	/// Maps world x and z to pixels: 384 / 5 = 76.8 px a unit, centered on the 512, 384 screen
	/// center.
	/// </summary>
	static Vector2 OnScreen(float worldX, float worldZ) => new Vector2(512f + 76.8f * worldX, 384f + 76.8f * worldZ);

	[Fact]
	public void CircularSlider_QuarterTurnDragGivesTheArcInPixels_SignedByTheTurn()
	{
		TopCamera();
		CircularSliderInput slider = Slider<CircularSliderInput>(s => { s.innerRadius = 1f; s.outerRadius = 2f; s.circularInputType = CircularSliderInput.CircularInputType.INSIDE_OUTER_RADIUS; });

		Frame(slider, new Touch { position = OnScreen(1.5f, 0f), phase = TouchPhase.Began });
		Frame(slider, new Touch { position = OnScreen(0f, 1.5f), phase = TouchPhase.Moved });
		// The touch turns a quarter from world (1.5,0) to (0,1.5). The expected arc is pi / 2 *
		// 76.8 * 2 px, at radius 2 rather than 1.5.
		Assert.Equal(Mathf.PI / 2f * 76.8f * 2f, slider.deltaSliderValue, 1);

		slider.circularInputType = CircularSliderInput.CircularInputType.BETWEEN_INNER_AND_OUTER_RADIUSES;
		Frame(slider, new Touch { position = OnScreen(1.5f, 0f), phase = TouchPhase.Moved });
		// The same quarter turn back is negative (clockwise), and with this type it is measured at
		// the touch's own radius, 1.5.
		Assert.Equal(-Mathf.PI / 2f * 76.8f * 1.5f, slider.deltaSliderValue, 1);
		Assert.Equal(0f, slider.GetDeltaSliderValueForInputs(OnScreen(1.5f, 0f), Vector2.zero));
	}

	[Fact]
	public void CircularSlider_ArcInPixelsIsTakenAtTheDepthOfTheCircleCenter()
	{
		Camera camera = TopCamera();
		camera.orthographic = false;
		GameObject center = new GameObject("center");
		center.transform.position = new Vector3(0f, 5f, 0f);
		CircularSliderInput slider = Slider<CircularSliderInput>(s => s.centerOfInputCircle = center.transform);
		// With a perspective camera, pixels per unit are taken at the center's depth of 5, not at
		// the ground.
		float pixels = 384f / (5f * Mathf.Tan(30f * Mathf.Deg2Rad));   // a world unit 5 below the camera (field of view 60)
		Vector2 from = new Vector2(512f + 1.5f * pixels, 384f), to = new Vector2(512f, 384f + 1.5f * pixels);
		Assert.Equal(Mathf.PI / 2f * pixels * 2f, slider.GetDeltaSliderValueForInputs(to, to - from), 1);
	}

	[Theory]
	[InlineData(CircularSliderInput.CircularInputType.INSIDE_OUTER_RADIUS, true, true, false)]
	[InlineData(CircularSliderInput.CircularInputType.BETWEEN_INNER_AND_OUTER_RADIUSES, false, true, false)]
	[InlineData(CircularSliderInput.CircularInputType.OUTSIDE_OUTER_RADIUS, false, false, true)]
	public void CircularSlider_ZoneByDistanceToTheCenterAndAngleAroundIt(CircularSliderInput.CircularInputType type, bool near, bool ring, bool far)
	{
		Camera camera = TopCamera();
		// The camera is untagged, so the slider must use cameraUsedForInputs.
		camera.tag = "Untagged";
		GameObject center = new GameObject("center");
		center.transform.position = new Vector3(1f, 0f, 0f);
		CircularSliderInput slider = Slider<CircularSliderInput>(s => { s.cameraUsedForInputs = camera; s.centerOfInputCircle = center.transform; s.circularInputType = type; });

		// The test points lie 0.5, 1.5 and 3 units from the center at (1,0,0).
		Assert.Equal(near, slider.IsInInputZone(OnScreen(1.5f, 0f)));
		Assert.Equal(ring, slider.IsInInputZone(OnScreen(1f, 1.5f)));
		Assert.Equal(far, slider.IsInInputZone(OnScreen(-2f, 0f)));
		// The angles are those of a counter-clockwise tangent: right of the center 90, above it
		// 180, left 270, below 0.
		Assert.Equal(90f, slider.GetInputAngleForPositiveDelta(OnScreen(3f, 0f)), 2);
		Assert.Equal(180f, slider.GetInputAngleForPositiveDelta(OnScreen(1f, 2f)), 2);
		Assert.Equal(270f, slider.GetInputAngleForPositiveDelta(OnScreen(-1f, 0f)), 2);
		Assert.Equal(0f, slider.GetInputAngleForPositiveDelta(OnScreen(1f, -2f)), 2);
	}
}
