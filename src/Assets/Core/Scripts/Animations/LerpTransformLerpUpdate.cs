/*
 * Each frame, eases a LerpTransform's lerpValue toward a target percentage. If none is assigned,
 * it looks for one on the same GameObject, and disables itself when neither exists.
 */
using UnityEngine;

public class LerpTransformLerpUpdate : MonoBehaviour_CustomBase
{
    [Range(0, 1)]
    public float targetLerpPercentage = 0;
	public LerpTransform lerpTransform = null;
	public float lerpTimeCoef = 1.0f;

    #region MonoBehaviour CallBacks
    // Use this for initialization
    public void Start()
	{
        if (lerpTransform == null)
            lerpTransform = GetComponent<LerpTransform>();

		if (lerpTransform == null)
		{
			Debug.LogWarning("lerpTransform is null");
            enabled = false;
			return;
		}
		
	}
	
	// Update is called once per frame
	public void Update()
	{
		if (lerpTransform != null)
		{
            // Moves a fraction deltaTime·lerpTimeCoef of the remaining gap each frame, which slows
            // near the target. For example, from 0 toward 1 with 0.02 s and coef 1, the first step
            // reaches 0.02. A step of 1 or more snaps to the target, because Mathf.Lerp clamps its
            // factor.
            lerpTransform.lerpValue = Mathf.Lerp(lerpTransform.lerpValue, Mathf.Clamp01(targetLerpPercentage), Time.deltaTime * lerpTimeCoef);
		}
	}
    #endregion
}
