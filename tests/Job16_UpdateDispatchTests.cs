/*
 * Checks the static delegate lists that forward the engine's update, fixed update, late update and
 * GUI calls, each served by one auto-created dispatcher object. A delegate runs once for each
 * matching engine call until it is removed. The finally blocks remove every delegate added, so
 * none of them keeps running in later tests that share these static lists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class Job16_UpdateDispatchTests : EngineTest
{
	/// <summary>
	/// Counts live GameObjects with the given name, showing how many dispatchers of each kind
	/// exist.
	/// </summary>
	static int Named(string name) => Object.FindObjectsOfType<GameObject>().Count(g => g.name == name);

	[Fact]
	public void Delegates_RunEachFramePhaseUntilRemoved()
	{
		var calls = new List<string>();
		UpdateEventDispatcher.UpdateMethod update = () => calls.Add("U");
		UpdateEventDispatcher.FixedUpdateMethod fixedUpdate = () => calls.Add("F");
		UpdateEventDispatcher.LateUpdateMethod lateUpdate = () => calls.Add("L");
		OnGuiTrigger.OnGuiMethod gui = () => { calls.Add("G"); GUI.Label(new Rect(0, 0, 100, 20), "from delegate"); };
		UpdateEventDispatcher.AddUpdateDelegate(update);
		UpdateEventDispatcher.AddFixedUpdateDelegate(fixedUpdate);
		UpdateEventDispatcher.AddLateUpdateDelegate(lateUpdate);
		OnGuiTrigger.AddDelegate(gui);
		try
		{
			// 0.04 s frames hold two 0.02 s fixed steps each
			EngineHost.RunFrames(2, 0.04f);
			// In each frame both fixed steps run first, then update, late update and GUI.
			Assert.Equal("FFULGFFULG", string.Concat(calls));
			Assert.Single(EngineHost.FindGui("Label", "from delegate"));
		}
		finally
		{
			UpdateEventDispatcher.RemoveUpdateDelegate(update);
			UpdateEventDispatcher.RemoveFixedUpdateDelegate(fixedUpdate);
			UpdateEventDispatcher.RemoveLateUpdateDelegate(lateUpdate);
			OnGuiTrigger.RemoveDelegate(gui);
		}
		// After removal, two more frames add no calls and the label is gone.
		EngineHost.RunFrames(2, 0.04f);
		Assert.Equal(10, calls.Count);
		Assert.Empty(EngineHost.FindGui("Label", "from delegate"));
		AssertNoErrors();
	}

	[Fact]
	public void OneDispatcherEach_KeptAcrossLevelLoads_RemovalIsPerDelegate()
	{
		int a = 0, b = 0, g = 0;
		UpdateEventDispatcher.UpdateMethod first = () => a++, second = () => b++;
		OnGuiTrigger.OnGuiMethod gui = () => g++;
		UpdateEventDispatcher.AddUpdateDelegate(first);
		UpdateEventDispatcher.AddUpdateDelegate(second);
		OnGuiTrigger.AddDelegate(gui);
		try
		{
			// Level 1 is registered with no setup, so loading it only tests that the dispatchers
			// survive a level load.
			EngineHost.RegisterLevel(1, null);
			Application.LoadLevel(1);
			EngineHost.RunFrame();
			Assert.Equal(1, Named("UpdateEventDispatcher (AutoInstantiated)"));
			Assert.Equal(1, Named("OnGuiTrigger (AutoInstantiated)"));
			// One frame calls each delegate once.
			Assert.Equal((1, 1, 1), (a, b, g));
			UpdateEventDispatcher.RemoveUpdateDelegate(first);
			// Removing one update delegate leaves the other one and the GUI delegate running.
			EngineHost.RunFrame();
			Assert.Equal((1, 2, 2), (a, b, g));
		}
		finally
		{
			UpdateEventDispatcher.RemoveUpdateDelegate(second);
			OnGuiTrigger.RemoveDelegate(gui);
		}
	}
}
