/*
 * Holds a camera distance and four aspect-ratio toggles as inspector settings, marked to run in
 * edit mode as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SafeFrame_3D_Drawer : MonoBehaviour_CustomBase
{	
	public float distanceFromComera = 10f;
	public bool display4_3 = true;
	public bool display3_2 = true;
	public bool display16_10 = true;
	public bool display16_9 = true;
}
