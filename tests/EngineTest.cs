using System;
using UnityEngine;
using Xunit;

// Base of every test: the engine stand-in's state is global, so each test starts from an empty scene.
[Collection("Engine")]
public abstract class EngineTest : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each test, so resetting here as well as in Dispose gives
	/// every test an empty scene, even after one that failed midway.
	/// </summary>
	protected EngineTest()
	{
		EngineHost.echoLog = false;
		EngineHost.Reset();
	}

	public virtual void Dispose()
	{
		EngineHost.Reset();
	}

	// A GameObject built the way a scene loads it: inactive while its components and fields are set; activate it after.
	protected static GameObject Inactive(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (parent != null)
			go.transform.parent = parent;
		return go;
	}

	protected static void AssertNoErrors()
	{
		Assert.Empty(EngineHost.Errors);
	}
}
