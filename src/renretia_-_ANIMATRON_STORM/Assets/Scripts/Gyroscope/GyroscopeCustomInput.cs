using UnityEngine;

public class GyroscopeCustomInput : MonoBehaviour_CustomBase {

	protected static GyroscopeCustomInput _manager = null;
	public static GyroscopeCustomInput manager {
		get {
			// AddComponent runs Awake at once, and Awake assigns _manager before the return.
			if (_manager == null) {
				GameObject singletonObject = new GameObject("GyroscopeCustomInput (AutoInstantiated)");
				singletonObject.AddComponent<GyroscopeCustomInput>();
			}
			
			return _manager;
		}

		protected set {
			_manager = value;
		}
	}
	
	void Awake()
	{
		if (!_manager) {
			manager = this;
			
			// Without a gyroscope, gyro stays null, gyroEnabled is false, and Update uses the
			// keyboard path.
			if (SystemInfo.supportsGyroscope) {
				gyro = Input.gyro;
				gyro.enabled = true;
			}
			
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(this);
			return;
		}
	}


	/// <summary>
	/// Input yaw key code positive
	/// </summary>
	public KeyCode yaw_Positive;

	/// <summary>
	/// The input yaw speed.
	/// </summary>
	public float yaw_InputSpeed = 1;

	/// <summary>
	/// Input yaw key code negative
	/// </summary>
	public KeyCode yaw_Negative;

	/// <summary>
	/// Input pitch key code positive
	/// </summary>
	public KeyCode pitch_Positive;

	/// <summary>
	/// The input pitch speed.
	/// </summary>
	public float pitch_InputSpeed = 1;

	/// <summary>
	/// Input pitch key code negative
	/// </summary>
	public KeyCode pitch_Negative;

	/// <summary>
	/// Input roll key code positive
	/// </summary>
	public KeyCode roll_Positive;

	/// <summary>
	/// The input roll speed.
	/// </summary>
	public float roll_InputSpeed = 1;

	/// <summary>
	/// Input roll key code negative
	/// </summary>
	public KeyCode roll_Negative;

	/// <summary>
	/// Direction used if gravity vector special result is required
	/// </summary>
	public Transform gravityDirection;

	/// <summary>
	/// Out gyroscope attitude (controlled in Editor without a gyroscope device).
	/// </summary>
	protected Quaternion _gyroAttitude = Quaternion.identity;

	/// <summary>
	/// Out gyroscope gravity (controlled in Editor without a gyroscope device).
	/// </summary>
	protected Vector3 _gyroGravity = Vector3.down;

	/// <summary>
	/// Out gyroscope userAcceleration (controlled in Editor without a gyroscope device).
	/// </summary>
	protected Vector3 _gyroUserAcceleration = Vector3.zero;

	/// <summary>
	/// Out gyroscope device.
	/// </summary>
	protected Gyroscope gyro;
	
	public bool gyroEnabled
	{
		get {
			return gyro != null && gyro.enabled;
		}
	}
	
	protected void Update()
	{
		if (gyroEnabled) {
			
			gyroAttitude = gyro.attitude;
			// Device gravity has its y and z swapped. For example, (0,-1,0) becomes (0,0,-1).
			gyroGravity = new Vector3(Input.gyro.gravity.x, Input.gyro.gravity.z, Input.gyro.gravity.y);
			gyroUserAcceleration = Input.gyro.userAcceleration;

		} else {

			// Keys turn the attitude about its own current axes. Each turn is pre-multiplied and
			// applied in the order roll, pitch, yaw within one frame.
			Quaternion tempAttitude = gyroAttitude;

			if (Input.GetKey(roll_Positive)) {
				// The angle is in degrees. For example, a speed of 90 over a 0.02 s frame turns by
				// 1.8 degrees.
				tempAttitude = Quaternion.AngleAxis(roll_InputSpeed*Time.deltaTime, tempAttitude * Vector3.forward) * tempAttitude;
			}
			if (Input.GetKey(roll_Negative)) {
				tempAttitude = Quaternion.AngleAxis(-roll_InputSpeed*Time.deltaTime, tempAttitude * Vector3.forward) * tempAttitude;
			}
			if (Input.GetKey(pitch_Positive)) {
				tempAttitude = Quaternion.AngleAxis(pitch_InputSpeed*Time.deltaTime, tempAttitude * Vector3.right) * tempAttitude;
			}
			if (Input.GetKey(pitch_Negative)) {
				tempAttitude = Quaternion.AngleAxis(-pitch_InputSpeed*Time.deltaTime, tempAttitude * Vector3.right) * tempAttitude;
			}
			if (Input.GetKey(yaw_Positive)) {
				
				tempAttitude = Quaternion.AngleAxis(yaw_InputSpeed*Time.deltaTime, tempAttitude * Vector3.up) * tempAttitude;
			}
			if (Input.GetKey(yaw_Negative)) {
				tempAttitude = Quaternion.AngleAxis(-yaw_InputSpeed*Time.deltaTime, tempAttitude * Vector3.up) * tempAttitude;
			}

			gyroAttitude = tempAttitude;

			// Without gravityDirection, gravity keeps its last value, which starts as
			// Vector3.down. Gravity points from this object toward the target as a unit vector, or
			// zero if both positions coincide.
			if (gravityDirection) {
				gyroGravity = (gravityDirection.position - _transform.position).normalized;
			}



		}
	}







	/// <summary>
	/// Gets the gyroscope attitude. Here's variable for both Editor and device support. As Unity's Gyroscope operates "outside" of MonoBehaviour understandings, you cannot control its transform.
	/// </summary>
	/// <value>The gyro attitude.</value>
	public Quaternion gyroAttitude {
		get {
			return _gyroAttitude;
		}
		protected set {
			_gyroAttitude = value;
		}
	}

	/// <summary>
	/// Gets the gyroscope gravity. Here's variable for both Editor and device support. As Unity's Gyroscope operates "outside" of MonoBehaviour understandings, you cannot control its transform.
	/// </summary>
	/// <value>The gyro gravity.</value>
	public Vector3 gyroGravity {
		get {
			return _gyroGravity;
		}
		protected set {
			_gyroGravity = value;
		}
	}

	/// <summary>
	/// Gets the gyroscope userAcceleration. Here's variable for both Editor and device support. As Unity's Gyroscope operates "outside" of MonoBehaviour understandings, you cannot control its transform.
	/// </summary>
	/// <value>The gyro user acceleration.</value>
	public Vector3 gyroUserAcceleration {
		get {
			return _gyroUserAcceleration;
		}
		protected set {
			_gyroUserAcceleration = value;
		}
	}
}
