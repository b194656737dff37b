/*
 * Sets a transform to preset local Euler angles when the device switches to an enabled
 * orientation, and turns NGUI UIAnchor sides to match. Start applies the orientation held by
 * ScreenOrientationKeeper.instance, and Update polls Input.deviceOrientation. ChangeEulerAngles
 * works out the quarter turns from the previously used orientation. It then shifts each anchor's
 * side around an eight-side wheel and only afterwards records the new orientation as used.
 */
using UnityEngine;
using System.Collections.Generic;

public class NGuiRotationChangeOnOrientationChange : MonoBehaviour_CustomBase
{
	public Transform transformToChange;

	/// <summary>
	/// "Detected" is the last reading acted on. "Used" changes only when an enabled orientation is
	/// actually applied.
	/// </summary>
	protected DeviceOrientation lastDeviceOrientationDetected;
	public DeviceOrientation lastDeviceOrientationUsed;

	public bool useOrientation_LandscapeLeft;
	public bool useOrientation_LandscapeRight;
	public bool useOrientation_Portrait;
	public bool useOrientation_PortraitUpsideDown;

	public Vector3 localEulerAngles_LandscapeLeft = Vector3.zero;
	public Vector3 localEulerAngles_LandscapeRight = Vector3.zero;
	public Vector3 localEulerAngles_Portrait = Vector3.zero;
	public Vector3 localEulerAngles_PortraitUpsideDown = Vector3.zero;

	public List<UIAnchor> uiAnchors;

	public void Start()
	{
		AdaptRotation(ScreenOrientationKeeper.instance.lastDeviceOrientationUsed);
	}

	public void Update()
	{
		// The code reacts only when the reading differs from both. A flat or disabled orientation
		// is recorded as detected, so it does not retrigger every frame.
		if (Input.deviceOrientation != lastDeviceOrientationDetected && Input.deviceOrientation != lastDeviceOrientationUsed)
		{
			lastDeviceOrientationDetected = Input.deviceOrientation;
			AdaptRotation();
		}
	}

	void ChangeEulerAngles(bool shouldChange, Vector3 newLocalEulerAngles, DeviceOrientation newDeviceOrientation)
	{
		// A disabled orientation or a missing transform leaves both the anchors and
		// lastDeviceOrientationUsed unchanged.
		if (shouldChange && transformToChange != null)
		{
			transformToChange.localEulerAngles = newLocalEulerAngles;

			// The anchor update must run before the assignment below, because it needs the old
			// orientation.
			ChangeNGuiAnchor(lastDeviceOrientationUsed, newDeviceOrientation);
			lastDeviceOrientationUsed = newDeviceOrientation;
		}
	}

	public void ChangeNGuiAnchor(DeviceOrientation fromOrientation, DeviceOrientation toOrientation)
	{
		// This counts quarter turns: the same orientation gives 0 and the opposite gives 2, for
		// example LandscapeLeft to Portrait gives 3. If either orientation is not one of the four
		// listed (e.g. Unknown), the count stays 0 and the anchors are untouched.
		int rightRotationNumber = 0;
		switch (fromOrientation)
		{
			case DeviceOrientation.LandscapeLeft :
			switch (toOrientation)
			{
				case DeviceOrientation.LandscapeLeft :
					rightRotationNumber = 0;
					break;
				case DeviceOrientation.LandscapeRight :
					rightRotationNumber = 2;
					break;
				case DeviceOrientation.Portrait :
					rightRotationNumber = 3;
					break;	
				case DeviceOrientation.PortraitUpsideDown :
					rightRotationNumber = 1;
					break;					
			}
			break;

			case DeviceOrientation.LandscapeRight :
			switch (toOrientation)
			{
				case DeviceOrientation.LandscapeLeft :
					rightRotationNumber = 2;
					break;
				case DeviceOrientation.LandscapeRight :
					rightRotationNumber = 0;
					break;
				case DeviceOrientation.Portrait :
					rightRotationNumber = 1;
					break;	
				case DeviceOrientation.PortraitUpsideDown :
					rightRotationNumber = 3;
					break;					
			}
			break;
			case DeviceOrientation.Portrait :
			switch (toOrientation)
			{
				case DeviceOrientation.LandscapeLeft :
					rightRotationNumber = 1;
					break;
				case DeviceOrientation.LandscapeRight :
					rightRotationNumber = 3;
					break;
				case DeviceOrientation.Portrait :
					rightRotationNumber = 0;
					break;	
				case DeviceOrientation.PortraitUpsideDown :
					rightRotationNumber = 2;
					break;					
			}
			break;

			case DeviceOrientation.PortraitUpsideDown :
			switch (toOrientation)
			{
				case DeviceOrientation.LandscapeLeft :
					rightRotationNumber = 3;
					break;
				case DeviceOrientation.LandscapeRight :
					rightRotationNumber = 1;
					break;
				case DeviceOrientation.Portrait :
					rightRotationNumber = 2;
					break;	
				case DeviceOrientation.PortraitUpsideDown :
					rightRotationNumber = 0;
					break;					
			}
			break;
		}

		if (rightRotationNumber != 0)
		{
			// uiAnchors is dereferenced here, so it must be assigned whenever a non-zero turn
			// occurs.
			for (int i = 0; i < uiAnchors.Count; i++)
			{
				UIAnchor uiAnchorToChange = uiAnchors[i];
				uiAnchorToChange.side = CalculateNewSideForRightRotation(uiAnchorToChange.side, rightRotationNumber);
			}
		}

	}

	public UIAnchor.Side CalculateNewSideForRightRotation(UIAnchor.Side previousSide, int numberOfRightRotation)
	{
		if (previousSide == UIAnchor.Side.Center) return previousSide;

		// The wheel lists the eight edge and corner sides in order around the screen, so one
		// quarter turn is two steps. For example, TopLeft (index 3) with 3 turns gives (3+6) % 8 =
		// 1, which is BottomLeft. Center is returned unchanged, and any side not on the wheel is
		// treated as Bottom.
		int numberSidesNeededSoFar = 2 * numberOfRightRotation;

		UIAnchor.Side[] sideRotationWheel = new UIAnchor.Side[]{ UIAnchor.Side.Bottom,
		                                                         UIAnchor.Side.BottomLeft,
		                                                         UIAnchor.Side.Left,
		                                                         UIAnchor.Side.TopLeft,
		                                                         UIAnchor.Side.Top,
		                                                         UIAnchor.Side.TopRight,
		                                                         UIAnchor.Side.Right,
		                                                         UIAnchor.Side.BottomRight};


		int arrayIndex = 0;
		for (int j = 0; j < sideRotationWheel.Length; j++)
		{
			if(sideRotationWheel[j] == previousSide)
			{
				arrayIndex = j;
				break;
			}
		}

		return sideRotationWheel[(arrayIndex + numberSidesNeededSoFar) % sideRotationWheel.Length];
	}
		
	public void AdaptRotation()
	{
		AdaptRotation(Input.deviceOrientation);
	}
	public void AdaptRotation(DeviceOrientation newDeviceOrientation)
	{
		// Unknown, FaceUp and FaceDown are ignored, so the current rotation stays.
		switch (newDeviceOrientation)
		{
			case DeviceOrientation.Unknown :
				break;
			case DeviceOrientation.FaceDown :
				break;
			case DeviceOrientation.FaceUp :
				break;
			case DeviceOrientation.LandscapeLeft :
				ChangeEulerAngles(useOrientation_LandscapeLeft, localEulerAngles_LandscapeLeft, newDeviceOrientation);
				break;
			case DeviceOrientation.LandscapeRight :
				ChangeEulerAngles(useOrientation_LandscapeRight, localEulerAngles_LandscapeRight, newDeviceOrientation);
				break;
			case DeviceOrientation.Portrait :
				ChangeEulerAngles(useOrientation_Portrait, localEulerAngles_Portrait, newDeviceOrientation);
				break;
			case DeviceOrientation.PortraitUpsideDown :
				ChangeEulerAngles(useOrientation_PortraitUpsideDown, localEulerAngles_PortraitUpsideDown, newDeviceOrientation);
				break;

		}
	}
}
