/*
 * Serializable holder for an animation clip, a second clip and a list of event descriptions, plus
 * default message options. The descriptions can be turned back into Unity AnimationEvent objects
 * by time or by frame. AnimationEventData keeps both time and frame, so an event can be rebuilt
 * from either one.
 */
using UnityEngine;

public class AnimationEventsHelper : MonoBehaviour_CustomBase
{
	public AnimationClip animationClip = null;
	public AnimationClip originalAnimationClip = null;

	[System.Serializable]
	public class AnimationEventData
	{
		public float time = 0;
		public int frame = 0;
		public string functionName = "";
		public SendMessageOptions messageOptions = SendMessageOptions.DontRequireReceiver;

		//_____________________________________________________
		public AnimationEventData(AnimationEvent animationEvent, AnimationClip animationClip)
		{
			time = animationEvent.time;
			// Frame is the time multiplied by the frame rate, then rounded: 0.51 s at 30 fps is
			// 15.3, so 15 is stored.
			frame = Mathf.RoundToInt(animationEvent.time * animationClip.frameRate);
			functionName = animationEvent.functionName;
			messageOptions = animationEvent.messageOptions;
		}

		//_____________________________________________________
		public AnimationEventData(float newTime = 0f, int newFrame = 0, string newFunctionName = "")
		{
			time = newTime;
			frame = newFrame;
			// messageOptions keeps its field default, DontRequireReceiver.
			functionName = newFunctionName;
		}

		//_____________________________________________________
		public AnimationEvent CreateAnimationEventBasedOnTime()
		{
			return new AnimationEvent { time = time, functionName = functionName, messageOptions = messageOptions };
		}

		//_____________________________________________________    
		public AnimationEvent CreateAnimationEventBasedOnFrame(AnimationClip animationClip)
		{
			// The 1f factors force float division. Frame 15 at 30 fps gives 0.5 s, so an event
			// rebuilt by frame is snapped to the nearest frame.
			return new AnimationEvent { time = (1f * frame) / (1f * animationClip.frameRate),
										functionName = functionName,
										messageOptions = messageOptions
		};
		}
	}

	public AnimationEventData[] animationEventsData = null;

	public bool overrideWithDefaultMessageOptions = true;

	public SendMessageOptions default_sendMessageOptions = SendMessageOptions.DontRequireReceiver;
}
