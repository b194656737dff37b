/*
 * Places this object at one of nine anchor points of an orthographic GUI camera's view plus an
 * offset, then removes the component so the placement happens once at Start. The x and y
 * coordinates are chosen by two independent switches over the same anchor. The context menu entry
 * runs the same placement from the editor without destroying anything.
 */
using UnityEngine;

public class PositionGUIRelativeToAnchor : MonoBehaviour 
{
	public enum ANCHOR
	{
		TopLeft,
		TopCenter,
		TopRight,
		
		MiddleCenter,
		MiddleLeft,
		MiddleRight,
		
		BottomLeft,
		BottomCenter,
		BottomRight
	}
	
	public Camera cameraGUI;
	public ANCHOR anchor;
	public Vector2 offset;
	public bool distanceInPixels;
	
	private void Start()
	{
		PlaceAccordingConfiguration();
		// Destroys only this component, leaving the object at its placed position.
		Destroy(this);
	}
	
	[ContextMenu("Place according configuration")]
	public void PlaceAccordingConfiguration()
	{
		if(!cameraGUI)
		{
			// Falls back to a scene object named CameraGUI when no camera is assigned in the
			// inspector.
			cameraGUI = GameObject.Find("CameraGUI").camera;
		}
		
		//offset in pixels needs to have taken the screen size and the zoom of the camera into consideration
		Vector2 offset = this.offset;
		if(distanceInPixels)
		{
			// An orthographic view is orthographicSize*2 units tall across Screen.height pixels,
			// so size 5 on a 1000 px screen turns each pixel into 0.01 units.
			offset*= (cameraGUI.orthographicSize*2.0f)/Screen.height;
		}
		
		Vector3 newLocalPosition = transform.localPosition;
		
		switch(anchor)
		{
			case ANCHOR.TopCenter:
			case ANCHOR.MiddleCenter:
			case ANCHOR.BottomCenter:
				newLocalPosition.x = offset.x;
				break;
			case ANCHOR.TopLeft:
			case ANCHOR.MiddleLeft:
			case ANCHOR.BottomLeft:
				// Half the view width is orthographicSize*aspect, so size 5 and aspect 1.5 put the
				// left edge at x = -7.5 before the offset is added.
				newLocalPosition.x = -cameraGUI.orthographicSize*cameraGUI.aspect+offset.x;
				break;
			case ANCHOR.TopRight:
			case ANCHOR.MiddleRight:
			case ANCHOR.BottomRight:
				newLocalPosition.x = cameraGUI.orthographicSize*cameraGUI.aspect+offset.x;
				break;
		}
		
		switch(anchor)
		{
			case ANCHOR.BottomLeft:
			case ANCHOR.BottomCenter:
			case ANCHOR.BottomRight:
				// Half the view height equals orthographicSize, so size 5 puts the bottom edge at
				// y = -5.
				newLocalPosition.y = -cameraGUI.orthographicSize+offset.y;
				break;
			case ANCHOR.MiddleCenter:
			case ANCHOR.MiddleLeft:
			case ANCHOR.MiddleRight:
				newLocalPosition.y = offset.y;
				break;
			case ANCHOR.TopLeft:
			case ANCHOR.TopCenter:
			case ANCHOR.TopRight:
				newLocalPosition.y = cameraGUI.orthographicSize+offset.y;
				break;
		}
		
		transform.localPosition = newLocalPosition;
	}
}
