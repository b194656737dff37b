using UnityEngine;

/// <summary>
/// Easing functions (Robert Penner's equations) on a completion going from 0 to 1.
/// </summary>
public static class Easing {

	public static class Circular
	{
		/// <summary>
		/// Fast at start, slowing down at the end: sqrt(1 - (t-1)^2).
		/// </summary>
		public static float easeOut(float t)
		{
			t = Mathf.Clamp01(t) - 1f;
			return Mathf.Sqrt(1f - t * t);
		}
	}
}
