/*
 * Gives a per-object delta time scaled by a timeScale that is never negative. When
 * ignoreUnityTimeScale is set, the delta is the real-time difference between frames, so Unity's
 * time scale has no effect. Otherwise it comes from Time.deltaTime.
 */
using UnityEngine;
using System.Collections;

public class CustomTimer : MonoBehaviour
{
	private float _timeScale = 1f;
	public float timeScale
	{
		get
		{
			return _timeScale;
		}
		set
		{
			_timeScale = Mathf.Max(0, value);
		}
	}

	public bool ignoreUnityTimeScale;

	public void Start()
	{

	}

	private bool refreshDeltaTimeRunning = false;


	private void Init ()
	{
		if (ignoreUnityTimeScale) 
		{
			StartRefreshDeltaTimeIfNeeded ();
		}
	}

	private float beforeNowTime = 0;
	private float nowTime = 0;
	private int nowFrame = -1;
	public float deltaTime 
	{
		get
		{
			if (ignoreUnityTimeScale) 
			{
				StartRefreshDeltaTimeIfNeeded ();

				// Only the first read in a frame advances the samples, so later reads in that
				// frame return the same value. The coroutine reads once per frame, so the interval
				// stays one frame wide even when nobody else reads.
				if (nowFrame != Time.frameCount) 
				{
					nowFrame = Time.frameCount;
					beforeNowTime = nowTime;
					nowTime = Time.realtimeSinceStartup;
				}

				return (nowTime - beforeNowTime) * timeScale;
			} 
			else 
			{
				return Time.deltaTime * timeScale;
			}

		}
	}

	public float GetDeltaTime()
	{
		return deltaTime;
	}

	private void StartRefreshDeltaTimeIfNeeded()
	{
		if (!refreshDeltaTimeRunning) 
		{
			refreshDeltaTimeRunning = true;

			beforeNowTime = Time.realtimeSinceStartup;
			nowTime = Time.realtimeSinceStartup;

			StartCoroutine (RefreshDeltaTime ());
		}
	}

	private IEnumerator RefreshDeltaTime()
	{
		while (ignoreUnityTimeScale) 
		{
			GetDeltaTime ();
			yield return new WaitForEndOfFrame ();
		}
		refreshDeltaTimeRunning = false;
	}

}
