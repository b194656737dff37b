using UnityEngine;

public class AppDataContainer : MonoBehaviour_CustomBase {
	
	#region Private static variables
	private static AppDataContainer		_instance = null;
	#endregion
	
	#region Private static properties
	protected static AppDataContainer instance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject (typeof(AppDataContainer).ToString () + " (AutoInstantiated)");
				_instance = go.AddComponent<AppDataContainer> ();
			}
			return _instance; 
		} private set {
			_instance = value;
		}
	}
	#endregion
	
	#region Monobehaviour functions
	protected void Awake ()
	{
		if (!_instance || _instance == this) {
			_instance = this;
			DontDestroyOnLoad (gameObject);
		} else {
			Destroy (this);
			return;
		}
	}
	#endregion
	
	#region Public functions
	public void Setup(string __applicationName, string __bundleVersion, string __bundleIdentifier, int __androidVersionCode) {
		if (!_instance || _instance == this) {
			_instance = this;
			DontDestroyOnLoad (gameObject);
			if (!initialized) {
				initialized = true;
				
				_applicationName 	= __applicationName;
				_bundleVersion 		= __bundleVersion;
				_bundleIdentifier 	= __bundleIdentifier;
				_androidVersionCode = __androidVersionCode;
			}
		} else {
			_instance.Setup(__applicationName, __bundleVersion, __bundleIdentifier, __androidVersionCode);
			Destroy (this);
		}
	}
	#endregion
	
	#region Public static properties
	public static string platformName {
		get {
			string platformName = string.Empty;
#if !UNITY_EDITOR
#if UNITY_IPHONE
			platformName = "IOS";
#elif UNITY_ANDROID
			platformName = "ANDROID";
#else
			platformName = "";
#endif
#else
			platformName = "EDITOR";
#endif
			return platformName;
		}
	}
	public static string applicationName {
		get {
			return instance._applicationName;
		}
	}
	public static string bundleVersion {
		get {
			return instance._bundleVersion;
		}
	}
	public static string bundleIdentifier {
		get {
			return instance._bundleIdentifier;
		}
	}
	public static int androidVersionCode {
		get {
			return instance._androidVersionCode;
		}
	}
	#endregion
	
	#region	Static methods
	public static string GetStringDescription() {
		return "Platform Name : " + platformName + 
			"\nApplication Name : " + applicationName + 
				"\nVersion Name : " + bundleVersion + 
				"\nBundle Identifier : " + bundleIdentifier + 
				"\nAndroid Version Code : " + androidVersionCode.ToString();
	}
	#endregion
	
	#region Private variables
	[SerializeField]
	private bool 		initialized;

	[SerializeField]
	private int			_androidVersionCode = 0;
	[SerializeField]
	private string 		_applicationName = string.Empty;
	[SerializeField]
	private string 		_bundleVersion = string.Empty;
	[SerializeField]
	private string 		_bundleIdentifier = string.Empty;
	#endregion
}
