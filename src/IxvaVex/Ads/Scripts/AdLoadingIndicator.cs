/*
 * Draws a looping, screen-centred icon animation through OnGuiTrigger until the manager reports an
 * ad display success or failure. It then unsubscribes and removes itself. AdManager.manager must
 * exist at Start.
 */
using UnityEngine;

public class AdLoadingIndicator : MonoBehaviour_CustomBase
{
	public Texture2D[] texturesLoadingIcon;
	protected Rect drawingRect;
	protected int lastScreenWidth;
	protected float loadingIconSize;
	protected bool isShuttingDown = false;
	protected float timeFrame = 0.2f;
	
	protected void Start ()
	{
		// The icon is 10% of the shorter screen side. On a 1920x1080 screen that is 108 px, with
		// the rect at (906, 486).
		loadingIconSize = 0.1f * Mathf.Min(Screen.width, Screen.height);
		lastScreenWidth = Screen.width;
		drawingRect = new Rect( (Screen.width - loadingIconSize)*0.5f, (Screen.height-loadingIconSize)*0.5f, loadingIconSize, loadingIconSize);
		AdManager.manager.OnAdDisplaySuccess += OnAdDisplayed;
		AdManager.manager.OnAdDisplayFail += OnAdDisplayed;
		OnGuiTrigger.AddDelegate(OnGUI_delegate);
	}

	protected void OnApplicationQuit()
	{
		isShuttingDown = true;
	}
	
	/// <summary>
	/// During quit, unsubscribing is skipped.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if(!isShuttingDown)
		{
			AdManager.manager.OnAdDisplaySuccess -= OnAdDisplayed;
			AdManager.manager.OnAdDisplayFail -= OnAdDisplayed;
			OnGuiTrigger.RemoveDelegate(OnGUI_delegate);
		}
	}

	protected void OnAdDisplayed()
	{
		AdManager.manager.OnAdDisplaySuccess -= OnAdDisplayed;
		AdManager.manager.OnAdDisplayFail -= OnAdDisplayed;
		OnGuiTrigger.RemoveDelegate(OnGUI_delegate);
		// Destroys only this component, not its GameObject.
		Destroy(this);
	}
	
	protected void OnGUI_delegate ()
	{
		// Only a width change triggers recentring, and the icon size set in Start is kept.
		if(lastScreenWidth != Screen.width)
		{
			lastScreenWidth = Screen.width;
			drawingRect = new Rect( (Screen.width - loadingIconSize)*0.5f, (Screen.height-loadingIconSize)*0.5f, loadingIconSize, loadingIconSize);
		}

		// Time wraps over one cycle of Length * timeFrame seconds. With 5 textures the cycle is 1
		// s, and at time 2.5 s the index is floor(0.5 / 0.2) = 2.
		int textureId = Mathf.FloorToInt(Mathf.Repeat(Time.time, texturesLoadingIcon.Length * timeFrame) / timeFrame);

		// A null frame draws nothing for that slot.
		if(texturesLoadingIcon[textureId] != null)
		{
			GUI.DrawTexture(drawingRect, texturesLoadingIcon[textureId]);
		}
	}
}
