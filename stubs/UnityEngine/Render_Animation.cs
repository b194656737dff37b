// Stand-in for UnityEngine (Unity engine): AnimationClip, AnimationEvent. Not the engine; plain state, no curves are played.

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName = "";
        public SendMessageOptions messageOptions = SendMessageOptions.RequireReceiver;
        public AnimationEvent() { }
    }

    public class AnimationClip : Object
    {
        public float frameRate = 60f;

        public AnimationClip() { name = ""; }
    }
}
