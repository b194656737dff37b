/*
 * After listeners are notified, asynchronously loads the scene whose build index follows the
 * current one.
 */
using UnityEngine;

public class AdIntersticielLaunch : AdIntersticiel
{
	protected override void InterstitialDone()
	{
		base.InterstitialDone();
		AdManager.DebugLog("AdManager LoadNextLevel at time " + Time.time.ToString(), this, AdManager.DebugType.LOG);
		Application.LoadLevelAsync(Application.loadedLevel + 1);
	}
}
