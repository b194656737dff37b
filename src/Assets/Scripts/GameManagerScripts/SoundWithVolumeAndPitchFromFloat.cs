/*
 * Drives a looping AudioSource from a value clamped to 0..1, mapped linearly onto the volume and
 * pitch ranges. Mute combines selfMute with the sounds option, read in OnEnable and then followed
 * through OptionsManager's event until OnDisable.
 */
using UnityEngine;

/// <summary>
/// A looping sound whose volume and pitch follow a value from 0 to 1.
/// Silent while selfMute is set or while the sounds option is off.
/// </summary>
public class SoundWithVolumeAndPitchFromFloat : MonoBehaviour_CustomBase {

	public AudioSource audioSource;

	[Range(0f, 1f)]
	public float volumeMin = 0f;
	[Range(0f, 1f)]
	public float volumeMax = 1f;
	[Range(0f, 3f)]
	public float pitchMin = 0.8f;
	[Range(0f, 3f)]
	public float pitchMax = 1.5f;

	protected float floatValue = 0f;
	protected bool soundsOptionOn = true;

	private bool _selfMute = false;
	public bool selfMute {
		get {
			return _selfMute;
		}
		set {
			_selfMute = value;
			ApplyMute();
		}
	}

	protected AudioSource usedAudioSource {
		get {
			// Falls back to the AudioSource on this object; if there is none, every setter below
			// does nothing.
			if (audioSource == null) {
				audioSource = GetComponent<AudioSource>();
			}
			return audioSource;
		}
	}

	protected void OnEnable() {
		OptionsManager.onSoundsStatusHasChanged += OnSoundsStatusHasChanged;
		soundsOptionOn = OptionsManager.manager.isSoundsOn;
		ApplyMute();
	}

	protected void OnDisable() {
		OptionsManager.onSoundsStatusHasChanged -= OnSoundsStatusHasChanged;
	}

	protected void Start() {
		if (usedAudioSource != null) {
			usedAudioSource.loop = true;
			// Reapplies the last value, so one set before Start still takes effect.
			SetFloatValue(floatValue);
			if (!usedAudioSource.isPlaying) {
				usedAudioSource.Play();
			}
		}
	}

	protected void OnSoundsStatusHasChanged(bool state) {
		soundsOptionOn = state;
		ApplyMute();
	}

	protected void ApplyMute() {
		if (usedAudioSource != null) {
			usedAudioSource.mute = _selfMute || !soundsOptionOn;
		}
	}

	public void SetFloatValue(float value) {
		// E.g. 0.5 with the defaults gives volume 0.5 and pitch 1.15; 1.4 is clamped to 1, giving
		// volume 1 and pitch 1.5.
		floatValue = Mathf.Clamp01(value);
		if (usedAudioSource != null) {
			usedAudioSource.volume = Mathf.Lerp(volumeMin, volumeMax, floatValue);
			usedAudioSource.pitch = Mathf.Lerp(pitchMin, pitchMax, floatValue);
		}
	}
}
