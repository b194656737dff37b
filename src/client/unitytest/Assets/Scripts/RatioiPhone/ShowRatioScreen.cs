/*
 * Draws two GUI boxes over the side bands left when a 4:3 or 3:2 area as tall as the screen is
 * centred horizontally.
 */
using UnityEngine;

public class ShowRatioScreen : MonoBehaviour {

	public enum Ratio
	{
		iPad,
		iPod
	}
	
	public Ratio ratio;
	private Rect leftRect, rightRect;
	public bool showRects = true;
	
	private float GetRatio(Ratio ratio)
	{
		// Default of 1.5 is used for any value outside the two cases.
		float result = 1.5f;
		switch(ratio)
		{
		case Ratio.iPad:
			result = 4f/3f;
			break;
		case Ratio.iPod:
			result = 3f/2f;
			break;
		}
		return result;
	}
	
	// Use this for initialization
	void Start () 
	{
		// For example, a 1136x640 screen at 1.5 gives (1136-960)/2 = 88 px per band.
		float rectWidth = (Screen.width-(Screen.height*GetRatio(ratio)))/2;
		leftRect = new Rect(0, 0, rectWidth, Screen.height);
		rightRect = new Rect(Screen.width-rectWidth, 0, rectWidth, Screen.height);
	}
	
	void OnGUI()
	{
		if(showRects)
		{
			GUI.Box(leftRect, string.Empty);
			GUI.Box(rightRect, string.Empty);
		}
	}
}
