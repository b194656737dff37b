using UnityEngine;
using System;
using System.Collections.Generic;

public class OptionsManager : MonoBehaviour_CustomBase {

	public delegate void OptionsMusicEvent (bool state);
	public static event OptionsMusicEvent onMusicStatusHasChanged;

	public delegate void OptionsSoundsEvent (bool state);
	public static event OptionsSoundsEvent onSoundsStatusHasChanged;

	public const string OPTION_MUSIC = "MUSIC";
	public const string OPTION_SOUNDS = "SOUNDS";
	public const string OPTION_PLAYERPREFS_PREFIX = "OPTION_";

	protected static OptionsManager _manager = null;
    public static OptionsManager manager {
        get {
            // This searches the scene first and creates a new object only when none exists.
            if (_manager == null)
            {
                _manager = FindObjectOfType<OptionsManager>();
            }

			if (_manager == null)
			{
            	GameObject singletonObject = new GameObject();
				singletonObject.name = "OptionManager (AutoInstantiated)";
				_manager = singletonObject.AddComponent<OptionsManager>();
			}
            
            return _manager;
        }
        
        protected set
        {
            _manager = value;
        }
    }
	
	void Awake () {

        // The first instance is kept. A duplicate removes only its component, not its GameObject.
        if (!_manager || _manager == this)
        {
            manager = this;

            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(this);
            return;
        }

    }











	/// <summary>
	/// Describes an option which should either be On or Off. Options are stored inside playerprefs.
	/// </summary>
	[Serializable]
	public class Option
	{
		public string name;
		public bool defaultValue = true;
		
		/// <summary>
		/// The constructor writes _isOn to PlayerPrefs at once, overwriting any stored value under
		/// this name.
		/// </summary>
		public Option(string _name, bool _isOn = false)
		{
			name = _name;
			isOn = _isOn;
		}
		
		public bool isOn {
			get {
				// The first read stores defaultValue, so the key exists from then on.
				if (!PlayerPrefs.HasKey(OPTION_PLAYERPREFS_PREFIX+name))
				{
					isOn = defaultValue;
				}
				// Values are stored as 1 or 0, and any other stored int reads as off.
				return PlayerPrefs.GetInt(OPTION_PLAYERPREFS_PREFIX+name, defaultValue? 1:0) == 1;
			}
			set
			{
				PlayerPrefs.SetInt(OPTION_PLAYERPREFS_PREFIX+name, value?1:0);
			}
		}
		
		public void Switch()
		{
			isOn = !isOn;
		}
	}
	
	/// <summary>
	/// List of different options which can be set
	/// </summary>
	public List<Option> options = new List<Option>();

	/// <summary>
	/// Determines if an option is On or Off.
	/// </summary>
	/// <returns><c>true</c> if is option is on; otherwise, <c>false</c>.</returns>
    /// <param name="name">Options code name.</param>
	public bool IsOptionOn(string name)
	{
		Option option = options.Find((Option t) => t.name.Equals(name) );
		// A name that is not in the list reads as off, whatever its stored value.
		return option != null ? option.isOn : false;
	}
	
	/// <summary>
	/// Set an option to On or Off. If option does not exist, it is automatically created.
	/// </summary>
	/// <param name="optionName">Option's code name.</param>
    /// <param name="newIsOnValue">Set to <c>true</c> if new state for option is On; otherwise set it to <c>false</c>.</param>
	public void SetOption(string optionName, bool newIsOnValue)
	{
		Option option = options.Find((Option t) => t.name.Equals(optionName) );
		
		if (option != null)
		{
			// This goes through SwitchOption only when the value actually changes, so listeners
			// hear each change once.
			if (option.isOn != newIsOnValue) SwitchOption(optionName);
		}
		else
		{
			Debug.LogWarning("Option "+optionName+" does not exist, creating it.");
			// A newly created option is written to PlayerPrefs, but no event is raised.
			options.Add(new Option(optionName, newIsOnValue));
		}
	}

	/// <summary>
	/// Switches an option's state On/Off.
	/// </summary>
	/// <param name="optionName">Options code name.</param>
	public void SwitchOption(string optionName)
	{
		
		Option option = options.Find((Option t) => t.name.Equals(optionName) );
		
		if (option!=null)
		{
			option.Switch();
			switch(optionName)
			{
			case OPTION_MUSIC:
				if (onMusicStatusHasChanged!=null) {
					// Listeners receive the value read after the switch.
					onMusicStatusHasChanged(isMusicOn);
				}
				break;
			case OPTION_SOUNDS:
				if (onSoundsStatusHasChanged!=null) {
					onSoundsStatusHasChanged(isSoundsOn);
				}
				break;
			default:
				break;
			}
		}
		else
		{
			Debug.LogWarning("Option "+optionName+" does not exist, creating it.");
			// The new option takes the stored value, or off when no key exists. The recursive call
			// then finds it, flips it and raises the event.
			Option newOption = new Option(optionName, PlayerPrefs.GetInt(OPTION_PLAYERPREFS_PREFIX+optionName) == 1);
			options.Add(newOption);
			SwitchOption(optionName);
		}
	}
	
	/// <summary>
	/// Switches the music status.
	/// </summary>
	public void SwitchMusic()
	{
		SwitchOption(OPTION_MUSIC);
	}
	/// <summary>
	/// Determines if is music is on or not.
	/// </summary>
	/// <value><c>true</c> if is music on; otherwise, <c>false</c>.</value>
	public bool isMusicOn {
		get {
			return IsOptionOn(OPTION_MUSIC);
		}
	}

	/// <summary>
	/// Switches the sound status.
	/// </summary>
	public void SwitchSounds()
	{
		SwitchOption(OPTION_SOUNDS);
	}
	/// <summary>
	/// Determines if is sound is on or not.
	/// </summary>
	/// <value><c>true</c> if sounds are on; otherwise, <c>false</c>.</value>
	public bool isSoundsOn {
		get {
			return IsOptionOn(OPTION_SOUNDS);
		}
	}
}
