/*
 * Copies the gyroscope attitude from GyroscopeCustomInput.manager into the local rotation each
 * frame. It also draws a debug overlay on the left half of the screen with the raw quaternion, its
 * Euler angles, three angles derived from the quaternion, and the gyroEnabled flag.
 */
using UnityEngine;


public class RotationFromGyroscope : MonoBehaviour_CustomBase
{
    protected void Update()
	{
        _transform.localRotation = GyroscopeCustomInput.manager.gyroAttitude;
    }

    private void OnGUI()
    {
        GUILayout.BeginArea(new Rect(0, 0, Screen.width * .5f, Screen.height));
        GUILayout.Label("Gyro : " + GyroscopeCustomInput.manager.gyroAttitude.ToString());
        GUILayout.Label("EulerAngles : " + GyroscopeCustomInput.manager.gyroAttitude.eulerAngles.ToString());

        float[] rotation = new float[3];
        Quaternion attitude = GyroscopeCustomInput.manager.gyroAttitude;
        // Components are reordered as w, x, y, z, so q[0] is the scalar part in the formulas
        // below.
        float[] q = { attitude.w, attitude.x, attitude.y, attitude.z };
        // calcul yaw sans prendre en compte la rotation de heading (around z-axis)
        float db1 = 2 * (q[1] * q[3] - q[0] * q[2]);
        float da1 = 2 * (q[0] * q[1] + q[2] * q[3]);
        float sqSum = q[0] * q[0] - q[1] * q[1] - q[2] * q[2] + q[3] * q[3];

        // Atan2 and Atan return radians, unlike the Euler angles label above, which Unity gives in
        // degrees.
        rotation[0] = Mathf.Atan2(2*q[1]*q[2] - 2*q[0]*q[3], 2*q[0]*q[0]+2*q[1]*q[1]-1); // heading
        rotation[1] = Mathf.Atan(db1 / Mathf.Sqrt(da1 * da1 + sqSum * sqSum)); // bank
        rotation[2] = Mathf.Atan(da1 / Mathf.Sqrt(db1 * db1 + sqSum * sqSum)); // attitude


        GUILayout.Label("Yaw : " + rotation[0] + " ; Pitch : " + rotation[1] + " ; Roll : " + rotation[2]);
        GUILayout.Label("Supported : " + GyroscopeCustomInput.manager.gyroEnabled.ToString());
        GUILayout.EndArea();
    }

}
