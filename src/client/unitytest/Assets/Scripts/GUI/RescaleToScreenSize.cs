/*
 * Once at Start, multiplies the x scale by the screen aspect over refScreenRatio and then removes
 * itself.
 */
using UnityEngine;

public class RescaleToScreenSize : MonoBehaviour 
{	
	public float refScreenRatio;
	
	private void Start()
	{
		// For example, 1920x1080 against a reference of 1.5 gives 1.778/1.5, a coef of about
		// 1.185.
		float coef = ((float)Screen.width/Screen.height)  /  refScreenRatio;
		Debug.Log("COEF: "+coef);
		transform.localScale = new Vector3(transform.localScale.x*coef,  transform.localScale.y,  transform.localScale.z);
		Destroy(this);
	}
}
