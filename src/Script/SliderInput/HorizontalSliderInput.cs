/*
 * Reads horizontal drag inside a strip along the screen bottom as slider motion; touches are
 * accepted anywhere.
 */
using UnityEngine;

public class HorizontalSliderInput : SliderInput {

	public float borderSizeFromBottom;

	public override float GetDeltaSliderValueForInputs(Vector2 position, Vector2 deltaPosition) {
		float deltaInput = 0f;

		// Values in (0, 1] are fractions of screen height: 0.2 on a 1000-pixel screen gives 200
		// pixels.
		if (position.y < Mathf.RoundToInt (borderSizeFromBottom > 0f && borderSizeFromBottom <= 1f ? borderSizeFromBottom * Screen.height : borderSizeFromBottom)) {
			deltaInput += deltaPosition.x;
		}

		return deltaInput;
	}

	public override bool IsInInputZone(Vector2 position)
	{
		return true;
	}
	
}
