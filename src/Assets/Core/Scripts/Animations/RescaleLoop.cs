/*
 * Pulses the scale between its starting value and targetScaleCoef times it, then restores it,
 * pauses and repeats with a new coroutine. Destroying the component stops the coroutines and puts
 * the starting scale back.
 */
using System.Collections;
using UnityEngine;
 
public class RescaleLoop : MonoBehaviour
{
	public float durationAnimLoop;
	public float durationPause;
	public float targetScaleCoef;

	private Vector3 initScale;

	private IEnumerator Animate() 
	{ 
		var elapsedTime = 0f; 
		while (elapsedTime < durationAnimLoop) 
		{ 
			var k = Mathf.Repeat(elapsedTime / durationAnimLoop, 1f);
			// |sin(2πk)| reaches 1 at k = 0.25 and k = 0.75, so each loop gives two pulses. With a
			// loop of 1 second, the target scale is hit at 0.25 s and 0.75 s.
			transform.localScale = Vector3.Lerp(initScale, targetScaleCoef * initScale, Mathf.Abs(Mathf.Sin(k * 2 * Mathf.PI)));

			elapsedTime += Time.deltaTime; 
			yield return null; 
		}

		transform.localScale = initScale;

		yield return new WaitForSeconds(durationPause);

		// Each cycle starts a fresh coroutine and lets the current one end, so only one runs at a
		// time.
		StartCoroutine(Animate());
	} 

	void OnDestroy()
	{
		StopAllCoroutines (); 
		transform.localScale = initScale;
	}
	 
	private void Start() 
	{
		initScale = transform.localScale;
		StartCoroutine(Animate()); 
	} 
} 
