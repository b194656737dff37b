using UnityEngine;

/// <summary>
/// Play a sound on click, hover or press when the sound option is on.
/// Attach this script to a collider -- be it 2D, 3D or a widget.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Play Sound only if sound option is ON")]
public class UIPlaySoundOnlyWithSoundOptionOn : MonoBehaviour_CustomBase
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
	}

	public AudioClip audioClip;
	public Trigger trigger = Trigger.OnClick;
	[Range(0f, 1f)] public float volume = 1f;
	[Range(0f, 2f)] public float pitch = 1f;

	/// <summary>
	/// NGUI sends these messages. Each handler plays only for its configured trigger, and only
	/// while OptionsManager.manager.isSoundsOn.
	/// </summary>
	void OnHover (bool isOver)
	{
		// Unity messages can reach a disabled component, hence the enabled check.
		if (enabled && OptionsManager.manager.isSoundsOn)
		{
			if ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))
				NGUITools.PlaySound(audioClip, volume, pitch);
		}
	}

	/// <summary>
	/// OnPress(false) is the release, matched by Trigger.OnRelease.
	/// </summary>
	void OnPress (bool isPressed)
	{
		if (enabled && OptionsManager.manager.isSoundsOn)
		{
			if ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))
				NGUITools.PlaySound(audioClip, volume, pitch);
		}
	}

	void OnClick ()
	{
		if (enabled && OptionsManager.manager.isSoundsOn && trigger == Trigger.OnClick)
			NGUITools.PlaySound(audioClip, volume, pitch);
	}
}
