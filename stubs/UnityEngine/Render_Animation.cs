// Stand-in for UnityEngine (Unity engine): AnimationClip, AnimationEvent. Not the engine; plain state, no curves are played.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName = "";
        public string stringParameter = "";
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
        public SendMessageOptions messageOptions = SendMessageOptions.RequireReceiver;
        public AnimationEvent() { }
    }

    public class AnimationClip : Object
    {
        public float length;
        public float frameRate = 60f;
        public bool legacy;
        List<AnimationEvent> _events = new List<AnimationEvent>();

        public AnimationClip() { name = ""; }

        public AnimationEvent[] events
        {
            get { return _events.ToArray(); }
            set { _events = new List<AnimationEvent>(value ?? new AnimationEvent[0]); _events.Sort((a, b) => a.time.CompareTo(b.time)); }
        }

        public void AddEvent(AnimationEvent evt)
        {
            var list = new List<AnimationEvent>(_events) { evt };
            list.Sort((a, b) => a.time.CompareTo(b.time));
            _events = list;
        }
    }
}
