/*
 * Runs trees of animation nodes and checks when each timed node fires, either frame by frame
 * through a small player component or by calling Start and AnimationUpdate directly. A sequence
 * passes the time left over after one node ends into the next node. A concurrent group runs every
 * child on the same time and ends with the longest. AnimationUpdate returns the time left past the
 * end of the tree, or 0 while the tree is still running.
 */
using System.Collections.Generic;
using System.Linq;
using CustomAnimationSystem;
using UnityEngine;
using Xunit;

public class Job15_AnimationSequenceTests : EngineTest
{
	const float Dt = 0.125f;

	// Plays a node tree with the frame time, as a game script does.
	class NodePlayer : MonoBehaviour
	{
		public AnimationNode root;
		void Start() { root.Start(); }
		void Update() { root.AnimationUpdate(Time.deltaTime); }
	}

	class Receiver : MonoBehaviour
	{
		public List<float> pings = new List<float>();
		/// <summary>
		/// Records the game time of each message it receives, whether sent directly or broadcast.
		/// </summary>
		void Ping() { pings.Add(Time.time); }
	}

	static void Play(AnimationNode root)
	{
		GameObject go = Inactive("player");
		go.AddComponent<NodePlayer>().root = root;
		go.SetActive(true);
	}

	/// <summary>
	/// Counts the log entries whose message matches exactly.
	/// </summary>
	static int Logged(string message) => EngineHost.Log.Count(e => e.message == message);

	[Fact]
	public void Sequence_SendsActivatesLogsAndBroadcastsAtTheirTimes()
	{
		GameObject target = new GameObject("target"), panel = new GameObject("panel"), group = new GameObject("group"), child = new GameObject("child");
		child.transform.parent = group.transform;
		Receiver direct = target.AddComponent<Receiver>(), top = group.AddComponent<Receiver>(), below = child.AddComponent<Receiver>();
		panel.SetActive(false);
		Play(new SequentialAnimationNode(
			new SendMessageNode(0.3125f, "Ping", target),
			new ConcurrentAnimationNode(
				new GameObjectActivationNode(0.25f, panel, true),
				new DebugLogNode(0.5f, "half")),
			new BroadcastMessageNode(0f, "Ping", group)));

		// At 0.25 s the 0.3125 s send is still waiting. The third frame (0.375 s) fires it and
		// hands the leftover 0.0625 s to the concurrent group.
		EngineHost.RunFrames(2, Dt);
		Assert.Empty(direct.pings);
		EngineHost.RunFrame(Dt);
		Assert.Equal(new[] { 0.375f }, direct.pings);
		// The group is then at 0.1875, short of the 0.25 activation; the next frame takes it to
		// 0.3125.
		EngineHost.RunFrame(Dt);
		Assert.False(panel.activeSelf);
		EngineHost.RunFrame(Dt);
		Assert.True(panel.activeSelf);
		// The 0.5 s log needs the group at 0.5625, which it reaches on frame 7. The zero-delay
		// broadcast fires in that same frame and reaches the child as well as the group, both
		// stamped 0.875.
		EngineHost.RunFrame(Dt);
		Assert.Equal(0, Logged("half"));
		Assert.Empty(top.pings);
		EngineHost.RunFrame(Dt);
		Assert.Equal(1, Logged("half"));
		Assert.Equal(new[] { 0.875f }, top.pings);
		Assert.Equal(new[] { 0.875f }, below.pings);
		// Once the sequence is over, nothing fires a second time.
		EngineHost.RunFrames(4, Dt);
		Assert.Single(direct.pings);
		Assert.Single(top.pings);
		Assert.Equal(1, Logged("half"));
		AssertNoErrors();
	}

	[Fact]
	public void Concurrent_StartsAddedNodesAndEndsWithTheLongest()
	{
		var concurrent = new ConcurrentAnimationNode(new DebugLogNode(0.0625f, "early"), new WaitingNode(0.5f));
		Play(new SequentialAnimationNode(concurrent, new DebugLogNode(0f, "after")));
		// The first 0.125 s frame covers the 0.0625 s log.
		EngineHost.RunFrame(Dt);
		Assert.Equal(1, Logged("early"));
		// A node added mid-run counts its own time from when it is added: 0.1875 is not reached on
		// the next frame (0.125) but is reached on the one after.
		concurrent.AddNode(new DebugLogNode(0.1875f, "added"));
		EngineHost.RunFrame(Dt);
		Assert.Equal(0, Logged("added"));
		EngineHost.RunFrame(Dt);
		Assert.Equal(1, Logged("added"));
		// The wait's 0.5 s is used up exactly on frame 4, yet the sequence does not move on in
		// that frame; 'after' fires within the next three frames.
		EngineHost.RunFrame(Dt);
		Assert.Equal(0, Logged("after"));
		EngineHost.RunFrames(3, Dt);
		Assert.Equal(1, Logged("after"));
		Assert.Equal(1, Logged("early"));
		Assert.Equal(1, Logged("added"));

		// Each child ends once; Start() starts them all again.
		concurrent.Start();
		// Two updates of 0.125 leave the restarted group running, so no leftover is returned, and
		// the 0.0625 node logs again.
		Assert.Equal(0f, concurrent.AnimationUpdate(Dt));
		Assert.Equal(0f, concurrent.AnimationUpdate(Dt));
		Assert.Equal(2, Logged("early"));
	}

	[Fact]
	public void Sequence_SkipsNullNodesAndReplaysWhenStartedAgain()
	{
		var root = new SequentialAnimationNode(null, new WaitingNode(0.25f), new SendMessageNode(0f, "Ping", null), new DebugLogNode(0f, "done"));
		// Null nodes and a message with no target are passed over without error. Exactly 0.25 uses
		// up the wait and returns 0; the next 0.125 goes through the zero-length nodes and comes
		// back whole.
		root.Start();
		Assert.Equal(0f, root.AnimationUpdate(0.25f));
		Assert.Equal(0.125f, root.AnimationUpdate(0.125f));
		Assert.Equal(1, Logged("done"));
		root.Start();
		// Started again, 0.75 covers the 0.25 wait and returns the remaining 0.5.
		Assert.Equal(0.5f, root.AnimationUpdate(0.75f));
		Assert.Equal(2, Logged("done"));
		AssertNoErrors();
	}
}
