/*
 * Tests for GyroscopeCustomInput and RotationFromGyroscope. The attitude comes from the host's
 * gyroscope when one is supported, and from key input otherwise. RotationFromGyroscope copies it
 * to its transform. The tests check gravity remapping, the GUI labels, and how the single instance
 * is created or removed.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class Job08_GyroscopeTests : EngineTest
{
	static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected.ToString("F4") + " got " + actual.ToString("F4"));
	}

	static GyroscopeCustomInput Scene(out Transform rotated, System.Action<GyroscopeCustomInput> setup = null)
	{
		GameObject go = Inactive("Gyroscope");
		GyroscopeCustomInput gyro = go.AddComponent<GyroscopeCustomInput>();
		setup?.Invoke(gyro);
		go.SetActive(true);
		GameObject target = Inactive("Rotated");
		target.AddComponent<RotationFromGyroscope>();
		target.SetActive(true);
		rotated = target.transform;
		return gyro;
	}

	/// <summary>
	/// Returns the text of the first GUI label that starts with the given prefix, or null if there
	/// is none.
	/// </summary>
	static string Label(string start) => EngineHost.FindGui("Label").Find(r => r.text.StartsWith(start))?.text;

	[Fact]
	public void DeviceGyro_AttitudeAppliedToTheTransform_GravityAxesSwapped_GuiReadout()
	{
		EngineHost.supportsGyroscope = true;
		Quaternion roll = Quaternion.AngleAxis(90f, Vector3.forward);
		EngineHost.SetGyro(roll, new Vector3(0.1f, -0.9f, 0.2f), new Vector3(1f, 2f, 3f));
		GyroscopeCustomInput gyro = Scene(out Transform rotated);

		EngineHost.RunFrames(2);
		Assert.True(gyro.gyroEnabled && Input.gyro.enabled);
		// A 90 degree roll about z turns the transform's up to -x.
		Near(new Vector3(-1f, 0f, 0f), rotated.localRotation * Vector3.up);
		// Gravity is reported with its y and z swapped.
		Near(new Vector3(0.1f, 0.2f, -0.9f), gyro.gyroGravity);
		Near(new Vector3(1f, 2f, 3f), gyro.gyroUserAcceleration);

		// sin 45 degrees prints as 0.7 at one decimal.
		Assert.Equal("Gyro : (0.0, 0.0, 0.7, 0.7)", Label("Gyro"));
		Assert.Matches(@"^EulerAngles : \(-?0\.0, 0\.0, 90\.0\)$", Label("EulerAngles"));
		Assert.Equal("Supported : True", Label("Supported"));
		// The Yaw label has three ';'-separated parts, each with its value after a ':'. They are
		// parsed in the current culture because the label is printed in it. Yaw reads -pi / 2
		// radians.
		string[] parts = Label("Yaw").Split(';');
		Assert.Equal(-Mathf.PI / 2f, float.Parse(parts[0].Split(':')[1], CultureInfo.CurrentCulture), 3);
		Assert.Equal(0f, float.Parse(parts[1].Split(':')[1], CultureInfo.CurrentCulture), 3);
		Assert.Equal(0f, float.Parse(parts[2].Split(':')[1], CultureInfo.CurrentCulture), 3);
		AssertNoErrors();
	}

	[Fact]
	public void NoGyro_KeysTurnAboutTheLocalAxes_GravityTowardItsTarget()
	{
		GameObject below = new GameObject("below");
		below.transform.position = new Vector3(1f, -3f, 4f);
		GyroscopeCustomInput gyro = Scene(out Transform rotated, g =>
		{
			g.transform.position = new Vector3(1f, 0f, 0f);
			g.roll_Positive = KeyCode.E;
			g.pitch_Positive = KeyCode.R;
			g.roll_InputSpeed = g.pitch_InputSpeed = 90f;
		});
		EngineHost.RunFrame();
		// Without gyro support, gravity defaults to down.
		Near(Vector3.down, gyro.gyroGravity);

		gyro.gravityDirection = below.transform;
		EngineHost.SetKey(KeyCode.E, true);
		// Ten 0.1 s frames at 90 degrees a second roll the attitude a quarter turn, and R then
		// pitches it a quarter turn.
		EngineHost.RunFrames(10, 0.1f);
		Near(new Vector3(-1f, 0f, 0f), gyro.gyroAttitude * Vector3.up);
		EngineHost.SetKey(KeyCode.E, false);
		EngineHost.SetKey(KeyCode.R, true);
		EngineHost.RunFrames(10, 0.1f);
		EngineHost.SetKey(KeyCode.R, false);
		EngineHost.RunFrame();

		Near(new Vector3(1f, 0f, 0f), rotated.localRotation * Vector3.forward);
		Near(new Vector3(0f, 0f, 1f), rotated.localRotation * Vector3.up);
		// Gravity now points from the gyroscope at (1,0,0) toward the target at (1,-3,4), which is
		// (0,-3,4) / 5.
		Near(new Vector3(0f, -0.6f, 0.8f), gyro.gyroGravity);
		Assert.False(gyro.gyroEnabled);
		Assert.Equal("Supported : False", Label("Supported"));
	}

	[Fact]
	public void OneManager_MadeWhenNoneAndASecondOneRemoved()
	{
		EngineHost.supportsGyroscope = true;
		EngineHost.SetGyro(Quaternion.AngleAxis(30f, Vector3.up), Vector3.down, Vector3.zero);
		GameObject target = Inactive("Rotated");
		target.AddComponent<RotationFromGyroscope>();
		target.SetActive(true);
		EngineHost.RunFrames(3);

		GyroscopeCustomInput made = GyroscopeCustomInput.manager;
		Assert.Equal("GyroscopeCustomInput (AutoInstantiated)", made.gameObject.name);
		// The automatically created instance drives the transform to the host's 30 degree yaw. A
		// second instance added later is removed.
		Assert.Equal(30f, target.transform.localRotation.eulerAngles.y, 2);
		GameObject second = new GameObject("second");
		second.AddComponent<GyroscopeCustomInput>();
		EngineHost.RunFrame();
		Assert.True(second.GetComponent<GyroscopeCustomInput>() == null);
		Assert.Same(made, GyroscopeCustomInput.manager);
	}
}
