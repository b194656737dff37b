/*
 * Checks small screen and scene helpers one component at a time. The components cover GUI
 * anchoring, rescaling and ratio bars for a set screen size, plus a level browser overlay, an FPS
 * counter and quality cycling with a label. Also covered are a lifecycle-logging screen, GL line
 * and triangle drawing, a scalable timer, facing-based activation and animation event conversion.
 * Each component is configured while inactive, started by activation and EngineHost frames, and
 * then checked through positions, GUI records, GL commands or fields.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class Job22_ScreenHelpersTests : EngineTest
{
	/// <summary>
	/// The setup runs before activation, so Awake and OnEnable already see the values it sets.
	/// </summary>
	static T Add<T>(string name, System.Action<T> setup = null) where T : Component
	{
		GameObject go = Inactive(name);
		T c = go.AddComponent<T>();
		setup?.Invoke(c);
		go.SetActive(true);
		return c;
	}

	static void AssertXY(float x, float y, Vector3 v) { Assert.Equal(x, v.x, 4); Assert.Equal(y, v.y, 4); }

	[Fact]
	public void AnchorsRescaleAndRatioBars_FollowTheScreenSizeOnStart()
	{
		// This gives a screen ratio of 1136 / 640 = 1.775.
		EngineHost.SetScreenSize(1136, 640);
		Camera cam = new GameObject("CameraGUI").AddComponent<Camera>();
		cam.orthographic = true;
		PositionGUIRelativeToAnchor topRight = Add<PositionGUIRelativeToAnchor>("topRight", p => { p.anchor = PositionGUIRelativeToAnchor.ANCHOR.TopRight; p.offset = new Vector2(-1f, -0.5f); p.transform.localPosition = new Vector3(9, 9, 3); });
		PositionGUIRelativeToAnchor bottomLeft = Add<PositionGUIRelativeToAnchor>("bottomLeft", p => { p.anchor = PositionGUIRelativeToAnchor.ANCHOR.BottomLeft; p.offset = new Vector2(64f, 32f); p.distanceInPixels = true; });
		PositionGUIRelativeToAnchor middle = Add<PositionGUIRelativeToAnchor>("middle", p => { p.anchor = PositionGUIRelativeToAnchor.ANCHOR.MiddleCenter; p.offset = new Vector2(0.5f, 0.25f); });
		Transform[] placed = { topRight.transform, bottomLeft.transform, middle.transform };
		RescaleToScreenSize rescale = Add<RescaleToScreenSize>("wide", r => { r.refScreenRatio = 1.5f; r.transform.localScale = new Vector3(3, 2, 1); });
		Add<ShowRatioScreen>("bars", s => s.ratio = ShowRatioScreen.Ratio.iPod);
		EngineHost.RunFrame();

		// The expected positions fit an orthographic half-height of 5, and so a half-width of 5 ×
		// 1.775 = 8.875. Top right with offset (−1, −0.5) gives (7.875, 4.5). Bottom left, at 640
		// / 10 = 64 pixels per unit, turns 64 and 32 pixels into (1, 0.5) and lands on (−7.875,
		// −4.5). The centre only adds its offset, and z keeps its 3.
		AssertXY(7.875f, 4.5f, placed[0].localPosition);
		Assert.Equal(3f, placed[0].localPosition.z);
		AssertXY(-7.875f, -4.5f, placed[1].localPosition);
		AssertXY(0.5f, 0.25f, placed[2].localPosition);
		// Each anchor component is expected to remove itself once it has placed its object.
		Assert.All(placed, t => Assert.Null(t.GetComponent<PositionGUIRelativeToAnchor>()));
		// The width is scaled by the screen ratio over the reference ratio: 3 × 1.775 / 1.5 =
		// 3.55, while y and z stay as they were.
		Assert.Equal(3.55f, rescale.transform.localScale.x, 4);
		Assert.Equal(new Vector2(2, 1), new Vector2(rescale.transform.localScale.y, rescale.transform.localScale.z));
		// Bars of 88 pixels on each side of the 1136-pixel screen leave a middle 960 pixels wide,
		// which is 640 × 1.5.
		Assert.Equal(new[] { new Rect(0, 0, 88, 640), new Rect(1048, 0, 88, 640) }, EngineHost.FindGui("Box").Select(r => r.rect));
	}

	[Fact]
	public void SceneBrowser_ShowsLevelButtonsThatLoadLevelsAndStaysAlone()
	{
		EngineHost.RegisterLevel(1, null);
		// Loading level 2 creates a second browser, which is expected to be dropped so that only
		// the first one stays.
		EngineHost.RegisterLevel(2, () => new GameObject("other").AddComponent<PrototypeSceneBrowser>());
		PrototypeSceneBrowser browser = Add<PrototypeSceneBrowser>("browser");
		EngineHost.RunFrame();
		EngineHost.GuiRecord display = Assert.Single(EngineHost.FindGui("Toggle", "Display"));
		// 954 = 1024 − 70, which puts the toggle in the top right corner at the default width.
		Assert.Equal(new Rect(954, 0, 70, 25), display.rect);
		Assert.Empty(EngineHost.FindGui("Button"));

		EngineHost.QueueClick(display);
		EngineHost.RunFrames(2);
		Assert.Equal(new[] { "\nLoad level 0\n", "\nLoad level 1\n", "\nLoad level 2\n", "\nSwitch to next scene\n" }, EngineHost.FindGui("Button").Select(b => b.text));
		Assert.All(EngineHost.FindGui("Button"), b => Assert.True(b.rect.x >= 512f));

		EngineHost.QueueClick(EngineHost.FindGui("Button", "Load level 2")[0]);
		EngineHost.RunFrames(3);
		Assert.Equal(2, Application.loadedLevel);
		Assert.Same(browser, Assert.Single(Object.FindObjectsOfType<PrototypeSceneBrowser>()));

		// Switching on from level 2, the last one registered, wraps round to level 0.
		EngineHost.QueueClick(EngineHost.FindGui("Button", "Switch")[0]);
		EngineHost.RunFrames(2);
		Assert.Equal(0, Application.loadedLevel);
		EngineHost.QueueClick(Assert.Single(EngineHost.FindGui("Toggle", "Hide")));
		EngineHost.RunFrames(2);
		Assert.Single(EngineHost.FindGui("Toggle", "Display"));
		Assert.Empty(EngineHost.FindGui("Button"));
		AssertNoErrors();
	}

	[Fact]
	public void FpsCounter_CountsFramesOverEachInterval()
	{
		FPSCounter counter = Add<FPSCounter>("fps");
		FieldInfo fps = typeof(FPSCounter).GetField("fps", BindingFlags.Instance | BindingFlags.NonPublic);
		// After 0.625 s the first interval hasn't ended and fps is still 0; after 1.375 s it reads
		// 8, one frame per 0.125 s.
		EngineHost.RunFrames(5, 0.125f);
		Assert.Equal(0f, fps.GetValue(counter));
		EngineHost.RunFrames(6, 0.125f);
		Assert.Equal(8f, (float)fps.GetValue(counter), 4);
	}

	[Fact]
	public void QualitySelection_CyclesTheLevelAndTheLabelFollows()
	{
		UILabel label = new GameObject("label").AddComponent<UILabel>();
		GameObject go = Inactive("quality");
		CyclicQualitySelection cycle = go.AddComponent<CyclicQualitySelection>();
		QualityLevelLabelTextAdapter adapter = go.AddComponent<QualityLevelLabelTextAdapter>();
		adapter.labelToChange = label;
		adapter.useLocalization = false;
		adapter.stringUsed = "Quality ";
		go.SetActive(true);
		EngineHost.RunFrame();
		// The label shows stringUsed followed by the current quality level, which is 3 at start.
		Assert.Equal("Quality 3", label.text);

		cycle.ChangeQualityToNext();
		Assert.Equal(4, QualitySettings.GetQualityLevel());
		Assert.Equal("Quality 4", label.text);
		// Two steps from 4 come back to 0, so the cycle wraps after level 5.
		cycle.ChangeQualityToNext();
		cycle.ChangeQualityToNext();
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		Assert.Equal("Quality 0", label.text);
	}

	[Fact]
	public void MonobehaviourEventsScreen_LogsEventsTogglesUpdateLogsAndQuits()
	{
		string file = Path.Combine(Application.persistentDataPath, "Job22Events.txt");
		File.Delete(file);
		try
		{
			TestMonobehaviourEvents events = Add<TestMonobehaviourEvents>("Job22Events", e =>
			{
				e.updateButtonRect = new Rect(0, 0, 200, 40);
				e.guiButtonRect = new Rect(0, 50, 200, 40);
				e.allowQuitButton = true;
			});
			EngineHost.RunFrame(0.02f);
			// Each log message carries the event name after a double space.
			string[] Logged() => EngineHost.Log.Select(e => e.message.Split("  ")[1]).ToArray();
			Assert.Equal(new[] { "Awake", "OnEnable", "Start" }, Logged());
			Assert.Single(EngineHost.FindGui("Label", "File NOT exists"));

			EngineHost.QueueClick(Assert.Single(EngineHost.FindGui("Button", "Enable updates")));
			EngineHost.RunFrame(0.02f);
			// The log is cleared after the frame that handled the click, so the next frame's
			// events are seen alone.
			EngineHost.Log.Clear();
			EngineHost.RunFrame(0.02f);
			Assert.Equal(new[] { "FixedUpdate", "Update", "LateUpdate" }, Logged());

			EngineHost.QueueClick(Assert.Single(EngineHost.FindGui("Button", "QUIT")));
			EngineHost.RunFrame(0.02f);
			Assert.True(EngineHost.quitRequested);
			// Quitting writes the file, and a fresh instance then reports that it exists; the
			// finally block removes it so each run starts without it.
			Assert.Equal("tagadac", File.ReadAllText(file));
			Object.Destroy(events.gameObject);
			Add<TestMonobehaviourEvents>("Job22Events");
			EngineHost.RunFrame(0.02f);
			Assert.Single(EngineHost.FindGui("Label", "File exists"));
			AssertNoErrors();
		}
		finally { File.Delete(file); }
	}

	[Fact]
	public void OpenGLTest_DrawsItsLinesToTheMouseAndTrianglesAfterRendering()
	{
		GameObject camGo = Inactive("cam");
		camGo.tag = "MainCamera";
		camGo.AddComponent<Camera>();
		TestOpenGL gl = camGo.AddComponent<TestOpenGL>();
		camGo.SetActive(true);
		EngineHost.SetMouse(new Vector3(512, 384, 0));
		EngineHost.RunFrame();

		// Each GL command is reduced to its first letter, except Begin, which shows its mode, so
		// the whole drawing order fits in one string.
		string ops = string.Join(" ", GL.recorded.Select(c => c.op == "Begin" ? GL.ModeName(c.mode) : c.op[0].ToString()));
		Assert.Equal("LINES C V V V V C V V V V V V E P L C TRIANGLES V V V C V V V E P", ops);
		// The tenth vertex ends the line toward the mouse; the mouse at screen centre (512, 384)
		// maps to (0, 0, 0.3).
		GL.Command toMouse = GL.recorded.Where(c => c.op == "Vertex").ElementAt(9);
		Assert.True(Vector3.Distance(new Vector3(0, 0, 0.3f), toMouse.vector) < 1e-5f);

		// With onPostRender off, no GL command at all is recorded in the next frame.
		gl.onPostRender = false;
		EngineHost.RunFrame();
		Assert.Empty(GL.recorded);
		AssertNoErrors();
	}

	[Fact]
	public void CustomTimer_ScalesUnityOrRealDeltaTime()
	{
		CustomTimer timer = Add<CustomTimer>("timer");
		EngineHost.RunFrame(0.1f);
		timer.timeScale = 2f;
		// A new timeScale applies as soon as deltaTime is read: 0.1 × 2 = 0.2, and a negative
		// scale yields 0.
		Assert.Equal(0.2f, timer.deltaTime, 5);
		timer.timeScale = -1f;
		Assert.Equal(0f, timer.deltaTime);

		timer.timeScale = 2f;
		// With Unity's scale at 0 the timer gives 0. Turning on ignoreUnityTimeScale changes
		// nothing until the next frame, which gives the real 0.1 × 2, and then 0.25 × 2.
		Time.timeScale = 0f;
		EngineHost.RunFrame(0.1f);
		Assert.Equal(0f, timer.deltaTime);
		timer.ignoreUnityTimeScale = true;
		Assert.Equal(0f, timer.deltaTime);
		EngineHost.RunFrame(0.1f);
		Assert.Equal(0.2f, timer.GetDeltaTime(), 4);
		EngineHost.RunFrame(0.25f);
		Assert.Equal(0.5f, timer.deltaTime, 4);
		AssertNoErrors();
	}

	[Fact]
	public void DirectionAlignment_ShowsItsObjectOnlyWhenFacingTheOrigin()
	{
		Transform origin = new GameObject("camera").transform;
		// The origin is 10 units behind the panel along z, and the panel's default forward points
		// away from it, so the face starts hidden. Turning the panel 180 degrees makes it face the
		// origin.
		origin.position = new Vector3(0, 0, -10);
		GameObject face = new GameObject("face");
		ActiveStateAccordingDirectionAlignment panel = Add<ActiveStateAccordingDirectionAlignment>("panel", a =>
		{
			a.directionOrigin_Transform = origin;
			a.gameobjectWithActiveStateToAdapt = face;
		});
		EngineHost.RunFrame();
		Assert.False(face.activeSelf);

		panel.transform.eulerAngles = new Vector3(0, 180, 0);
		EngineHost.RunFrame();
		Assert.True(face.activeSelf);
		panel.enableWhenFacing = false;
		EngineHost.RunFrame();
		Assert.False(face.activeSelf);

		// Without an origin the panel deactivates its own GameObject.
		panel.directionOrigin_Transform = null;
		EngineHost.RunFrame();
		Assert.False(panel.gameObject.activeSelf);
	}

	[Fact]
	public void AnimationEventData_ConvertsBetweenTimeAndFrames()
	{
		AnimationClip clip = new AnimationClip { frameRate = 30 };
		AnimationEvent source = new AnimationEvent { time = 0.51f, functionName = "Hit", messageOptions = SendMessageOptions.DontRequireReceiver };
		AnimationEventsHelper.AnimationEventData data = new AnimationEventsHelper.AnimationEventData(source, clip);
		// 0.51 s at 30 frames per second is frame 15.3, stored as 15.
		Assert.Equal(15, data.frame);

		AnimationEvent byFrame = data.CreateAnimationEventBasedOnFrame(clip);
		// Converting back gives 15 / 30 = 0.5, and at 60 frames per second 15 / 60 = 0.25, while
		// the time-based event keeps 0.51.
		Assert.Equal(0.5f, byFrame.time, 5);
		Assert.Equal("Hit", byFrame.functionName);
		Assert.Equal(SendMessageOptions.DontRequireReceiver, byFrame.messageOptions);
		clip.frameRate = 60;
		Assert.Equal(0.25f, data.CreateAnimationEventBasedOnFrame(clip).time, 5);
		Assert.Equal(0.51f, data.CreateAnimationEventBasedOnTime().time);
		Assert.Equal(SendMessageOptions.DontRequireReceiver, data.CreateAnimationEventBasedOnTime().messageOptions);
	}
}
