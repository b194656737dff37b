/*
 * Sets device orientation and screen size on the engine host and checks the components that react
 * to them: the keeper that records and forces orientation, rotators that set angles per
 * orientation and turn UI anchors, a camera field-of-view keeper and a per-scene orientation
 * override. Components are built inactive and activated together, and the checks read the result
 * one frame after each change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class Job17_OrientationTests : EngineTest
{
	/// <summary>
	/// The vertical field of view that keeps minDegrees across the other axis is 2 · atan(tan(min /
	/// 2) / aspect); for 50° at aspect 0.75 this is about 63.7°.
	/// </summary>
	static float Fov(float minDegrees, float aspect) => (float)(2 * Math.Atan(Math.Tan(minDegrees * Math.PI / 360) / aspect) * 180 / Math.PI);

	/// <summary>
	/// Creates an anchor as a child of parent, set to the given side.
	/// </summary>
	static UIAnchor Anchor(Transform parent, UIAnchor.Side side)
	{
		UIAnchor a = new GameObject("anchor").AddComponent<UIAnchor>();
		a.transform.parent = parent;
		a.side = side;
		return a;
	}

	/// <summary>
	/// The rotator is used for landscape left and portrait: portrait turns 90° about z, and
	/// landscape left keeps its default angles.
	/// </summary>
	static RotationChangeOnOrientationChange Rotator(GameObject go)
	{
		var r = go.AddComponent<RotationChangeOnOrientationChange>();
		r.transformToChange = go.transform;
		r.useOrientation_LandscapeLeft = r.useOrientation_Portrait = true;
		r.localEulerAngles_Portrait = new Vector3(0, 0, 90);
		return r;
	}

	[Fact]
	public void OrientationChange_KeptRotatedAnchorsTurnedFovKept()
	{
		EngineHost.deviceOrientation = DeviceOrientation.LandscapeLeft;
		GameObject k = Inactive("keeper"), ui = Inactive("ui"), ngui = Inactive("ngui"), cam = Inactive("camera");
		var keeper = k.AddComponent<ScreenOrientationKeeper>();
		Rotator(ui);
		var n = ngui.AddComponent<NGuiRotationChangeOnOrientationChange>();
		n.transformToChange = ngui.transform;
		n.useOrientation_LandscapeLeft = n.useOrientation_Portrait = true;
		n.localEulerAngles_Portrait = new Vector3(0, 0, -90);
		n.uiAnchors = new List<UIAnchor> { Anchor(ngui.transform, UIAnchor.Side.Bottom), Anchor(ngui.transform, UIAnchor.Side.TopLeft), Anchor(ngui.transform, UIAnchor.Side.Center) };
		Camera camera = cam.AddComponent<Camera>();
		var fov = cam.AddComponent<MinimalFieldOfViewConservationOnOrientationChange>();
		fov.cameraToChange = camera;
		fov.minFovOnShortestDimension = 50;
		k.SetActive(true); ui.SetActive(true); ngui.SetActive(true); cam.SetActive(true);

		// In landscape 1024x768 the short side is the height, so the vertical field of view is the
		// kept 50° itself.
		EngineHost.RunFrame();
		Assert.Equal(DeviceOrientation.LandscapeLeft, keeper.lastDeviceOrientationUsed);
		Assert.Equal(DeviceOrientation.LandscapeLeft, n.lastDeviceOrientationUsed);
		Assert.Equal(50f, camera.fieldOfView, 3);

		EngineHost.deviceOrientation = DeviceOrientation.Portrait;
		EngineHost.SetScreenSize(768, 1024);
		EngineHost.RunFrame();
		Assert.Equal(DeviceOrientation.Portrait, keeper.lastDeviceOrientationUsed);
		Assert.Equal(90f, ui.transform.localEulerAngles.z, 3);
		// The NGui rotator's -90 reads back as 270 because localEulerAngles come out in the range
		// 0 to 360.
		Assert.Equal(270f, ngui.transform.localEulerAngles.z, 3);
		// LandscapeLeft -> Portrait is three quarter turns to the right
		Assert.Equal(new[] { UIAnchor.Side.Right, UIAnchor.Side.BottomLeft, UIAnchor.Side.Center }, n.uiAnchors.ConvertAll(a => a.side));
		// In portrait 768x1024 the short side is the width, so 50° is kept across it and the
		// vertical angle follows from Fov.
		Assert.Equal(Fov(50, 0.75f), camera.fieldOfView, 3);
		AssertNoErrors();
	}

	[Fact]
	public void SceneOrientation_ForcedWhileLoadedThenKeptOrientationForcedAndReleased()
	{
		EngineHost.deviceOrientation = DeviceOrientation.LandscapeLeft;
		// Reading instance before any keeper exists gives a keeper, and the checks below use it
		// across level loads.
		ScreenOrientationKeeper keeper = ScreenOrientationKeeper.instance;
		EngineHost.RegisterLevel(1, () =>
		{
			GameObject go = Inactive("portrait scene");
			go.AddComponent<ScreenOrientationForScene>().screenOrientationOnEnable = ScreenOrientation.Portrait;
			go.SetActive(true);
		});
		Application.LoadLevel(1);
		// While level 1's override is loaded, the screen is forced to portrait and the keeper is
		// not forcing.
		EngineHost.RunFrames(3);
		Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
		Assert.False(keeper.shouldForceScreenOrientation);

		// Loading level 0 drops the override. The keeper survives the load and forces the device's
		// landscape left right away.
		Application.LoadLevel(0);
		Assert.True(keeper);
		Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
		Assert.True(keeper.shouldForceScreenOrientation);
		EngineHost.RunFrame();
		Assert.True(keeper.shouldForceScreenOrientation);
		// The keeper still forces after one frame and stops forcing on the second.
		EngineHost.RunFrame();
		Assert.False(keeper.shouldForceScreenOrientation);
		// Once forcing is released, the screen follows the device's portrait without a frame being
		// run.
		EngineHost.deviceOrientation = DeviceOrientation.Portrait;
		Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
		AssertNoErrors();
	}

	[Fact]
	public void OnlyAllowedAndUsedOrientationsTakeEffect_OneKeeper()
	{
		EngineHost.deviceOrientation = DeviceOrientation.LandscapeLeft;
		// Portrait autorotation is off, so a portrait device is ignored.
		Screen.autorotateToPortrait = false;
		GameObject k = Inactive("keeper"), ui = Inactive("ui");
		var keeper = k.AddComponent<ScreenOrientationKeeper>();
		var rot = Rotator(ui);
		rot.useOrientation_Portrait = false;
		rot.useOrientation_LandscapeRight = true;
		rot.localEulerAngles_LandscapeRight = new Vector3(0, 0, 180);
		k.SetActive(true); ui.SetActive(true);
		var second = new GameObject("second keeper").AddComponent<ScreenOrientationKeeper>();
		// A second keeper is destroyed within one frame, and the first one stays the instance.
		EngineHost.RunFrame();
		Assert.True(second == null);
		Assert.Same(keeper, ScreenOrientationKeeper.instance);

		// Neither a disallowed portrait nor face-up changes the recorded orientation or the UI
		// angle.
		foreach (var o in new[] { DeviceOrientation.Portrait, DeviceOrientation.FaceUp })
		{
			EngineHost.deviceOrientation = o;
			EngineHost.RunFrame();
			Assert.Equal(DeviceOrientation.LandscapeLeft, keeper.lastDeviceOrientationUsed);
			Assert.Equal(0f, ui.transform.localEulerAngles.z, 3);
		}
		// Landscape right is allowed and turned on for the rotator, so it takes effect with its
		// 180°.
		EngineHost.deviceOrientation = DeviceOrientation.LandscapeRight;
		EngineHost.RunFrame();
		Assert.Equal(DeviceOrientation.LandscapeRight, keeper.lastDeviceOrientationUsed);
		Assert.Equal(180f, ui.transform.localEulerAngles.z, 3);
	}

	[Fact]
	public void Fov_KeepsTheLargestDimensionsMinimum()
	{
		GameObject cam = Inactive("camera");
		Camera camera = cam.AddComponent<Camera>();
		var fov = cam.AddComponent<MinimalFieldOfViewConservationOnOrientationChange>();
		fov.cameraToChange = camera;
		fov.useForShortestDimension = false;
		fov.useForLargestDimension = true;
		fov.minFovOnLargestDimension = 90;
		cam.SetActive(true);

		EngineHost.RunFrame();
		// landscape 1024x768: the horizontal field of view is the 90 degrees kept
		Assert.Equal(Fov(90, 1024f / 768f), camera.fieldOfView, 3);
		// In portrait the height is the longest side, so the 90° vertical angle is kept exactly.
		EngineHost.SetScreenSize(768, 1024);
		EngineHost.RunFrame();
		Assert.Equal(90f, camera.fieldOfView, 3);
	}
}
