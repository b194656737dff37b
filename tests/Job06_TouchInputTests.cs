/*
 * Tests for the TouchInputManager singleton. Each frame sets touches, runs a 0.1 s host frame,
 * then calls UpdateInputs explicitly. The tests check the single and double touch flags, cursors,
 * start positions, start times, a repeated read in one frame, and how the instance is created or
 * removed.
 */
using UnityEngine;
using Xunit;

public class Job06_TouchInputTests : EngineTest
{
	static Touch Finger(float x, float y, TouchPhase phase) => new Touch { position = new Vector2(x, y), phase = phase };

	// A frame in which the game reads the manager (nothing in the manager reads it by itself).
	static TouchInputManager Frame(params Touch[] touches)
	{
		EngineHost.SetTouches(touches);
		EngineHost.RunFrame(0.1f);
		TouchInputManager.manager.UpdateInputs();
		return TouchInputManager.manager;
	}

	[Fact]
	public void SingleAndDoubleTouch_FirstAndLastFrames_PositionsAndStartTimes()
	{
		GameObject go = Inactive("TouchInputManager");
		TouchInputManager manager = go.AddComponent<TouchInputManager>();
		go.SetActive(true);
		Assert.Same(manager, TouchInputManager.manager);

		// The empty first frame puts the Began touch at 0.2 s of host time, which is the expected
		// lastInputStartTime.
		Frame();
		Frame(Finger(100f, 200f, TouchPhase.Began));
		Assert.True(manager.hasInput && manager.isFirstFrameOfInput && !manager.hasDoubleInput);
		Assert.Equal(new Vector2(100f, 200f), manager.cursorPosition);
		Assert.Equal(0.2f, manager.lastInputStartTime, 4);

		// The cursor stays on the first touch. The second touch starts a double input at 0.3 s.
		Frame(Finger(150f, 220f, TouchPhase.Moved), Finger(400f, 300f, TouchPhase.Began));
		Assert.True(manager.hasInput && !manager.isFirstFrameOfInput);
		Assert.Equal(new Vector2(150f, 220f), manager.cursorPosition);
		Assert.Equal(new Vector2(100f, 200f), manager.lastInputStartPosition);
		Assert.Equal(0.1f, manager.deltaTime, 5);
		Assert.True(manager.hasDoubleInput && manager.isFirstFrameOfDoubleInput);
		Assert.Equal(0.3f, manager.lastDoubleInputStartTime, 4);
		Assert.Equal(new Vector2(150f, 220f), manager.lastDoubleInputStartPosition_FirstTouch);
		Assert.Equal(new Vector2(400f, 300f), manager.lastDoubleInputStartPosition_SecondTouch);

		Frame(Finger(160f, 230f, TouchPhase.Moved), Finger(380f, 310f, TouchPhase.Moved));
		Assert.False(manager.isFirstFrameOfDoubleInput);
		Assert.Equal(new Vector2(380f, 310f), manager.cursorPosition_DoubleInput_SecondTouch);
		Assert.Equal(0.3f, manager.lastDoubleInputStartTime, 4);

		// Only the second finger lifts, so the double input ends while the single input goes on.
		Frame(Finger(160f, 230f, TouchPhase.Moved), Finger(380f, 310f, TouchPhase.Ended));
		Assert.True(!manager.hasDoubleInput && manager.isLastFrameOfDoubleInput && manager.hasInput);

		Frame(Finger(160f, 230f, TouchPhase.Ended));
		Assert.True(!manager.hasInput && manager.isLastFrameOfInput && !manager.isLastFrameOfDoubleInput);
		Frame();
		Assert.False(manager.isLastFrameOfInput);
		// The start time still reads 0.2 after the input ends.
		Assert.Equal(0.2f, manager.lastInputStartTime, 4);
		AssertNoErrors();
	}

	[Fact]
	public void ReadTwiceInAFrameKeepsTheFirstReading()
	{
		Frame(Finger(10f, 20f, TouchPhase.Began));
		EngineHost.SetTouches(Finger(99f, 99f, TouchPhase.Moved));
		// A second read in the same frame keeps the first frame's values.
		TouchInputManager.manager.UpdateInputs();
		Assert.Equal(new Vector2(10f, 20f), TouchInputManager.manager.cursorPosition);
		Assert.True(TouchInputManager.manager.isFirstFrameOfInput);
	}

	[Fact]
	public void OneManager_MadeWhenNoneAndASecondOneRemoved()
	{
		// Reading manager when none exists creates one named "(AutoInstantiated)". A second one
		// added later is gone after a frame.
		TouchInputManager made = TouchInputManager.manager;
		Assert.Equal("TouchInputManager (AutoInstantiated)", made.gameObject.name);

		GameObject go = new GameObject("second");
		go.AddComponent<TouchInputManager>();
		EngineHost.RunFrame();
		Assert.True(go.GetComponent<TouchInputManager>() == null);
		Assert.Same(made, TouchInputManager.manager);
	}
}
