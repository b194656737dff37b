/*
 * Checks that GameEventTracking and EventTracking post events to the tracking server as HTTPS form
 * requests carrying app data and PlayerPrefs counters. Each test seeds counters and
 * AppDataContainer data, triggers events, then waits on the server's recorded requests and
 * inspects their form fields. The launch counter goes up once per surviving tracker, and each game
 * start raises its own counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AdServer;
using UnityEngine;
using Xunit;

public class Job11_EventTrackingTests : ServerTest
{
	const string LaunchKey = GameEventTracking.GameEventTracking_PLAYERPREFS_PREFIX + GameEventTracking.ApplicationLaunchCounter_PLAYERPREFS;
	const string GamesKey = GameEventTracking.GameEventTracking_PLAYERPREFS_PREFIX + GameEventTracking.GameStartedCounter_PLAYERPREFS;

	// Frames (with a short sleep each) until the tracking server holds count events.
	IReadOnlyList<RecordedRequest> WaitForEvents(int count)
	{
		// RunUntil advances frames until the count is reached. The extra 100 ms lets any surplus
		// request arrive, so the exact-count assertion can catch duplicates.
		RunUntil(() => server.TrackedEvents.Count >= count);
		Thread.Sleep(100);
		Assert.Equal(count, server.TrackedEvents.Count);
		return server.TrackedEvents;
	}

	static void BuildAppData()
	{
		GameObject go = Inactive("AppData");
		go.AddComponent<AppDataContainer>().Setup("WallBreaker", "1.2", "com.example.wallbreaker", 12);
		go.SetActive(true);
	}

	static RecordedRequest Event(IEnumerable<RecordedRequest> events, string name, string games = null)
	{
		// Single() fails on zero or on duplicate matches, and the optional games filter picks one
		// GameStarted event by its counter value.
		return events.Single(e => e.Form["EVENT_NAME"] == name && (games == null || e.Form[GameEventTracking.GameStartedCounter_PLAYERPREFS] == games));
	}

	[Fact]
	public void LaunchAndStartedGamesPostedWithTheirCounters()
	{
		// A saved launch count of 4 becomes 5 for this launch and is sent with the launch and
		// game-start events.
		PlayerPrefs.SetInt(LaunchKey, 4);
		BuildAppData();
		GameObject go = Inactive("Tracking");
		go.AddComponent<GameEventTracking>();
		go.SetActive(true);
		// Two game starts are expected to post game counters 1 and 2.
		GameEventTracking.GameStarted();
		GameEventTracking.GameStarted();

		IReadOnlyList<RecordedRequest> events = WaitForEvents(3);
		RecordedRequest launch = Event(events, GameEventTracking.applicationLaunchEventName);
		Assert.Equal(StandInServer.TrackingHost, launch.Host);
		Assert.StartsWith("https://", launch.Url);
		Assert.Equal(StandInServer.TrackingPath, launch.Path);
		Assert.Equal("LOG_EVENT", launch.Query["Action"]);
		// The launch form holds exactly these six fields, with the device identifier taken from
		// SystemInfo.
		Assert.Equal(new Dictionary<string, string>
		{
			["Action"] = "LOG_EVENT",
			["EVENT_NAME"] = "ApplicationLaunch",
			["UDID"] = SystemInfo.deviceUniqueIdentifier,
			["BUNDLE_ID"] = "com.example.wallbreaker",
			["BUNDLE_VERSION"] = "1.2",
			["ApplicationLaunchCounter"] = "5",
		}, launch.Form.ToDictionary(kv => kv.Key, kv => kv.Value));
		for (int game = 1; game <= 2; game++)
		{
			RecordedRequest started = Event(events, GameEventTracking.gameStartedEventName, game.ToString());
			Assert.Equal("5", started.Form[GameEventTracking.ApplicationLaunchCounter_PLAYERPREFS]);
			Assert.Equal("com.example.wallbreaker", started.Form["BUNDLE_ID"]);
		}
		// Both counters are saved after the session: 5 launches and 2 games.
		Assert.Equal((5, 2), (PlayerPrefs.GetInt(LaunchKey), PlayerPrefs.GetInt(GamesKey)));
		AssertNoErrors();
	}

	[Fact]
	public void ASecondTrackerInALaterSceneCountsNoNewLaunch()
	{
		BuildAppData();
		GameObject first = Inactive("Tracking");
		first.AddComponent<GameEventTracking>();
		first.SetActive(true);
		GameObject second = Inactive("Tracking (next scene)");
		// The second tracker is destroyed within a frame, which Unity's == null reports. The
		// launch counter therefore stays at 1 and only one launch event is posted.
		GameEventTracking copy = second.AddComponent<GameEventTracking>();
		second.SetActive(true);
		EngineHost.RunFrame();

		Assert.True(copy == null);
		Assert.NotNull(first.GetComponent<GameEventTracking>());
		Assert.Equal(1, PlayerPrefs.GetInt(LaunchKey));
		Assert.Single(WaitForEvents(1), e => e.Form["EVENT_NAME"] == GameEventTracking.applicationLaunchEventName);
	}

	[Fact]
	public void CustomEventsCarryTheirParametersAndOnlyTheirCounters()
	{
		BuildAppData();
		PlayerPrefs.SetInt(LaunchKey, 3);
		PlayerPrefs.SetInt(GamesKey, 7);
		// Track sends its parameters and app data with no counters, TrackEvent adds the launch
		// counter, and TrackGameEvent adds both counters. A value containing spaces and & must
		// arrive intact in the form.
		EventTracking.Track("LevelWon", new KeyValuePair<string, string>("LEVEL", "3"), new KeyValuePair<string, string>("SCORE", "1 200 & more"));
		GameEventTracking.TrackEvent("Purchase", new KeyValuePair<string, string>("SKU", "full_version"));
		GameEventTracking.TrackGameEvent("BallLost", new KeyValuePair<string, string>("BALLS", "2"));
		EventTracking.TrackSystemInformation();

		IReadOnlyList<RecordedRequest> events = WaitForEvents(4);
		RecordedRequest won = Event(events, "LevelWon");
		Assert.Equal(("3", "1 200 & more", "1.2"), (won.Form["LEVEL"], won.Form["SCORE"], won.Form["BUNDLE_VERSION"]));
		Assert.DoesNotContain("ApplicationLaunchCounter", won.Form.Keys);
		RecordedRequest purchase = Event(events, "Purchase");
		Assert.Equal(("full_version", "3"), (purchase.Form["SKU"], purchase.Form["ApplicationLaunchCounter"]));
		Assert.DoesNotContain("GameStartedCounter", purchase.Form.Keys);
		RecordedRequest lost = Event(events, "BallLost");
		Assert.Equal(("2", "3", "7"), (lost.Form["BALLS"], lost.Form["ApplicationLaunchCounter"], lost.Form["GameStartedCounter"]));
		RecordedRequest system = Event(events, EventTracking.eventTrackSystemInformationName);
		Assert.Equal((SystemInfo.deviceModel, SystemInfo.processorCount.ToString(), SystemInfo.supportsGyroscope.ToString()),
			(system.Form["DEVICE_MODEL"], system.Form["PROCESSOR_COUNT"], system.Form["GYROSCOPE_SUPPORT"]));
		// The system-information event carries a 16-field form.
		Assert.Equal(16, system.Form.Count);
	}
}
