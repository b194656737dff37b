using System;
using System.Diagnostics;
using System.Threading;
using AdServer;
using UnityEngine;

// Base of the tests that reach the ad and tracking servers: the stand-in server on this machine, reached through http_proxy.
public abstract class ServerTest : EngineTest
{
	protected readonly StandInServer server = new StandInServer(0);
	readonly string oldProxy = Environment.GetEnvironmentVariable("http_proxy");

	static ServerTest()
	{
		// Added once per type, not per test, so the shared list does not grow with each test.
		EngineHost.trustedCertificates.Add(StandInServer.Certificate);
	}

	protected ServerTest()
	{
		server.Start();
		Environment.SetEnvironmentVariable("http_proxy", server.Url);
	}

	public override void Dispose()
	{
		base.Dispose();
		// The proxy is restored after the engine teardown and before the server stops.
		Environment.SetEnvironmentVariable("http_proxy", oldProxy);
		server.Dispose();
	}

	// Frames until cond holds; a sleep per frame keeps game time near real time so the background requests finish before the ads' timeouts.
	protected static bool RunUntil(Func<bool> cond, float maxSeconds = 10f)
	{
		var watch = Stopwatch.StartNew();
		while (!cond())
		{
			if (watch.Elapsed.TotalSeconds > maxSeconds)
				return false;
			EngineHost.RunFrame();
			Thread.Sleep(5);
		}
		return true;
	}
}
