/*
 * Each frame, moves testTransform along smoothPath by sampling it at the single value
 * Time.time*moveSpeed.
 */
using UnityEngine;

public class SmoothPathTest : MonoBehaviour 
{
	public Transform testTransform;
	public SmoothPath smoothPath;
	
	public float moveSpeed = 10;
	
	private void Update()
	{
		if(testTransform!=null && smoothPath!=null)
		{
			testTransform.localPosition = smoothPath.GetLocalPositionsForValues(new float[1]{Time.time*moveSpeed})[0];
		}
	}
}
