/*
 * Maps drags along the enabled border bands of a screen rectangle to one slider value, as if
 * moving around the rectangle's edge. Bottom and right bands add, and top and left bands subtract,
 * so counterclockwise motion gives a positive delta. The convenience properties turn settings in
 * (0, 1] into pixels. IsInInputZone keeps only touches inside a band, and
 * GetInputAngleForPositiveDelta reports which drag direction increases the value at a point.
 */
using UnityEngine;

public class ScreenBorderSliderInput : SliderInput {

	/// <summary>
	/// Values in (0, 1] are fractions of Screen.width or Screen.height, and other values are
	/// pixels; the default width and height of one cover the whole screen.
	/// </summary>
	public Vector2	screenZoneTopLeft 	 	= Vector2.zero;
	public Vector2 	screenZoneWidthHeight 	= Vector2.one;

	public bool 	useBorder_Right = true;
	public bool 	useBorder_Left = true;
	public bool 	useBorder_Top = true;
	public bool 	useBorder_Bottom = true;
	/// <summary>
	/// Fractions here are of the zone size, not the screen: 0.1 on an 800-pixel-wide zone gives 80
	/// pixels.
	/// </summary>
	public Vector2 	borderSize;

	public bool		reverseInput;

	#region Convenience properties
	public int 		xPixelBorderSize {
		get {
			return Mathf.RoundToInt (borderSize.x > 0f && borderSize.x <= 1f ? borderSize.x * screenZoneWidthHeight_X : borderSize.x);
		}
	}

	public int 		yPixelBorderSize {
		get {
			return Mathf.RoundToInt (borderSize.y > 0f && borderSize.y <= 1f ? borderSize.y * screenZoneWidthHeight_Y : borderSize.y);
		}
	}

	public float 	screenZoneTopLeft_X {
		get {
			return screenZoneTopLeft.x > 0f && screenZoneTopLeft.x <= 1f ? screenZoneTopLeft.x * Screen.width : screenZoneTopLeft.x;
		}
	}
	
	public float 	screenZoneTopLeft_Y {
		get {
			return screenZoneTopLeft.y > 0f && screenZoneTopLeft.y <= 1f ? screenZoneTopLeft.y * Screen.height : screenZoneTopLeft.y;
		}
	}

	public float	screenZoneWidthHeight_X {
		get {
			return screenZoneWidthHeight.x > 0f && screenZoneWidthHeight.x <= 1f ? screenZoneWidthHeight.x * Screen.width : screenZoneWidthHeight.x;
		}
	}

	public float	screenZoneWidthHeight_Y {
		get {
			return screenZoneWidthHeight.y > 0f && screenZoneWidthHeight.y <= 1f ? screenZoneWidthHeight.y * Screen.height : screenZoneWidthHeight.y;
		}
	}
	#endregion

	public override float GetDeltaSliderValueForInputs(Vector2 position, Vector2 deltaPosition) {
		float deltaInput = 0f;

		if (IsInInputZone (position)) {
			// Makes the position zone-relative so the bands can be tested against the zone's width
			// and height.
			position.x -= screenZoneTopLeft_X;
			position.y -= screenZoneTopLeft_Y;
			if (useBorder_Bottom && position.y < yPixelBorderSize) {
				deltaInput += deltaPosition.x;
			} else if (useBorder_Top && position.y > screenZoneWidthHeight_Y - yPixelBorderSize) {
				deltaInput -= deltaPosition.x;
			}
			
			// Horizontal and vertical bands are tested separately, so in a corner both drag
			// components add up.
			if (useBorder_Left && position.x < xPixelBorderSize) {
				deltaInput -= deltaPosition.y;
			} else if (useBorder_Right && position.x > screenZoneWidthHeight_X - xPixelBorderSize) {
				deltaInput += deltaPosition.y;
			}
		}

		return reverseInput ? -deltaInput : deltaInput;
	}

	public override bool IsInInputZone(Vector2 position) {
		// Strict comparisons leave the zone's exact edges outside. Inside the zone, the touch must
		// also fall in at least one enabled band.
		if (screenZoneTopLeft_X < position.x && position.x < screenZoneTopLeft_X + screenZoneWidthHeight_X &&
		    screenZoneTopLeft_Y < position.y && position.y < screenZoneTopLeft_Y + screenZoneWidthHeight_Y) {
			if ( (useBorder_Bottom && (position.y - screenZoneTopLeft_Y) < yPixelBorderSize) ||
			    (useBorder_Top &&  (position.y - screenZoneTopLeft_Y) > screenZoneWidthHeight_Y - yPixelBorderSize) ||
			    (useBorder_Left &&  (position.x - screenZoneTopLeft_X) < xPixelBorderSize) ||
			    (useBorder_Right &&  (position.x - screenZoneTopLeft_X) > screenZoneWidthHeight_X - xPixelBorderSize)) {
				return true;
			}
		}
		
		return false;
	}

	public override float GetInputAngleForPositiveDelta(Vector2 position)
	{
		float angleForDelta = 0f;

		position.x -= screenZoneTopLeft_X;
		position.y -= screenZoneTopLeft_Y;

		// A band alone gives a fixed angle that matches the signs used in
		// GetDeltaSliderValueForInputs: bottom 0, right 90, top 180, left 270.
		if (useBorder_Bottom && position.y < yPixelBorderSize) {
			if(useBorder_Left && position.x < xPixelBorderSize)
			{
				//Bottom left corner
				float 	ratioX		= (xPixelBorderSize - position.x) / xPixelBorderSize;
				float 	ratioY		= (yPixelBorderSize - position.y) / yPixelBorderSize;

				// Corner blend example: ratioX = ratioY = 0.5 gives 0.5 × (1 + 0) = 0.5, so Lerp
				// yields -45, which the final Repeat turns into 315.
				angleForDelta = Mathf.Lerp (-90f, 0f, 0.5f * (Mathf.Clamp01 (ratioY / ratioX) + Mathf.Clamp01 ((ratioY - ratioX) / ratioY)));
			} else if(useBorder_Right && position.x > screenZoneWidthHeight_X - xPixelBorderSize)
			{
				//Bottom right corner
				float 	ratioY		= (yPixelBorderSize - position.y) / yPixelBorderSize;
				float 	ratioX		= (position.x - (screenZoneWidthHeight_X - xPixelBorderSize)) / xPixelBorderSize;

				angleForDelta = Mathf.Lerp (0f, 90f, 0.5f * (Mathf.Clamp01 (ratioX / ratioY) + Mathf.Clamp01 ((ratioX - ratioY) / ratioX)));
			} else
			{
				angleForDelta = 0f;
			}
		}
		else if (useBorder_Top && position.y > screenZoneWidthHeight_Y - yPixelBorderSize) {
			if(useBorder_Left && position.x < xPixelBorderSize)
			{
				//Top left corner
				float 	ratioX		= (xPixelBorderSize - position.x) / xPixelBorderSize;
				float 	ratioY		= (position.y - (screenZoneWidthHeight_Y - yPixelBorderSize)) / yPixelBorderSize;
				
				angleForDelta = Mathf.Lerp (180f, 270f, 0.5f * (Mathf.Clamp01 (ratioX / ratioY) + Mathf.Clamp01 ((ratioX - ratioY) / ratioX)));
			} else if(useBorder_Right && position.x > screenZoneWidthHeight_X - xPixelBorderSize)
			{
				//Top right corner
				float 	ratioX		= (position.x - (screenZoneWidthHeight_X - xPixelBorderSize)) / xPixelBorderSize;
				float 	ratioY		= (position.y - (screenZoneWidthHeight_Y - yPixelBorderSize)) / yPixelBorderSize;
				
				angleForDelta = Mathf.Lerp (90f, 180f, 0.5f * (Mathf.Clamp01 (ratioY / ratioX) + Mathf.Clamp01 ((ratioY - ratioX) / ratioY)));
			} else
			{
				angleForDelta = 180f;
			}
		} else if(useBorder_Left && position.x < xPixelBorderSize)
		{
			angleForDelta = 270f;
		} else if(useBorder_Right && position.x > screenZoneWidthHeight_X - xPixelBorderSize)
		{
			angleForDelta = 90f;
		} else
		{
			angleForDelta = 0f;
		}

		// Reversal turns the direction by 180 degrees, and Repeat wraps the result into [0, 360).
		return Mathf.Repeat (reverseInput ? angleForDelta + 180f : angleForDelta, 360f);
	}

}
