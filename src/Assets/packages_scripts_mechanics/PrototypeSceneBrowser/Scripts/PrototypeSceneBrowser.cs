/*
 * Draws a toggle in the top-right corner that opens a scrollable list with one load button per
 * build scene, plus a button for the next scene. The first instance to start becomes the static
 * instance and survives scene loads. Any later copy removes only its own component, so the overlay
 * appears once even when every scene holds one.
 */
using UnityEngine;

public class PrototypeSceneBrowser : MonoBehaviour_CustomBase
{
	protected const float toggleWidth = 70f;
	protected const float toggleHeight = 25f;
	
	protected static PrototypeSceneBrowser instance;
	protected bool display;

	protected Vector2 scrollPosition = Vector2.zero;
	
	protected void Start()
	{
		if(instance == null)
        {
			instance = this;
			DontDestroyOnLoad(this);
		}
		else
        {
			Destroy(this);
		}
	}
    
	private void OnGUI()
	{
		if(display)
		{
			display = GUI.Toggle(new Rect(Screen.width - toggleWidth, 0f, toggleWidth, toggleHeight), display, "Hide");
            
            GUILayout.BeginArea(new Rect(Screen.width * 0.5f, toggleHeight, Screen.width * 0.5f, Screen.height - toggleHeight));
            scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUIStyle.none);
            for(int i = 0; i < Application.levelCount; i++)
                if(GUILayout.Button("\nLoad level " + i + "\n"))
				{
					Application.LoadLevel(i);
				}
            if(GUILayout.Button("\nSwitch to next scene\n"))
            {
                // Wraps to scene 0 after the last one: with three scenes, from scene 2 this loads
                // (2 + 1) % 3 = 0.
                Application.LoadLevel((Application.loadedLevel + 1) % Application.levelCount);
            }
            GUILayout.EndScrollView();
            GUILayout.EndArea();
        }
        else
        {
			display = GUI.Toggle(new Rect(Screen.width - toggleWidth, 0f, toggleWidth, toggleHeight), display, "Display");
        }
    }
}
