/*
 * Builds timed sequences as a tree of nodes that share one time-budget protocol. Start resets a
 * node. AnimationUpdate receives the time available this tick and returns the leftover: zero while
 * the node is still busy, positive once it has finished with time to spare. Sequential nodes pass
 * leftover time to the next child. Concurrent nodes give each child the same budget and return the
 * smallest leftover. Waiting nodes, and the message, activation and log nodes built on them,
 * consume a fixed delay and then act once.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;

namespace CustomAnimationSystem
{
	////////////////
	///Node Typology
	public abstract class AnimationNode
	{  
		protected AnimationNode() {}

        public virtual void Start()
        {
        }

		/// <summary>
		/// The base node consumes nothing, so it finishes immediately and hands the whole budget
		/// back.
		/// </summary>
		public virtual float AnimationUpdate(float remainingTime)
		{
			return remainingTime;
		}
	}
	
	public class SequentialAnimationNode : AnimationNode
	{
		protected int currentAnimationNodeIndex = 0;
		
		protected List<AnimationNode> animationNodes; 
		
		protected bool subEventStarted = false;
		
		public SequentialAnimationNode(params AnimationNode[] sequenceOfAnimationNodes)
		{
			animationNodes = sequenceOfAnimationNodes.ToList();
			subEventStarted = false;
			currentAnimationNodeIndex = 0;
		}

        public override void Start()
        {
            base.Start();

            subEventStarted = false;
            currentAnimationNodeIndex = 0;
        }
		
		/// <summary>
		/// Spends the budget across children in order. For example, Wait(1) then Wait(2) updated
		/// with 1.5: the first returns 0.5 and the sequence advances, then the second takes 0.5 and
		/// returns 0, so the loop stops and 0 is returned. A null child leaves the budget unchanged
		/// and is skipped.
		/// </summary>
		public override float AnimationUpdate(float remainingTime)
		{
			remainingTime = base.AnimationUpdate(remainingTime);
			
			// A child whose time is used up exactly returns 0, so the sequence only moves past it
			// on a later call.
			while (currentAnimationNodeIndex < animationNodes.Count && 0.0f < remainingTime)
			{
                if (animationNodes[currentAnimationNodeIndex] != null)
                {
                    if (!subEventStarted)
                    {
                        animationNodes[currentAnimationNodeIndex].Start();
                        subEventStarted = true;
                    }
                    remainingTime = animationNodes[currentAnimationNodeIndex].AnimationUpdate(remainingTime);
                }

				// A positive leftover marks the child as finished; clearing subEventStarted makes
				// the next child get its Start call.
				if (0.0f < remainingTime)
				{
					subEventStarted = false;
					currentAnimationNodeIndex ++;
				}
			}
			
			return remainingTime;
		}
		
		public void AddNode(AnimationNode newAnimationNode)
		{
			animationNodes.Add(newAnimationNode);
		}
	}
	
	public class ConcurrentAnimationNode : AnimationNode
	{
		protected List<AnimationNode> animationNodes; 
		
		protected bool subEventStarted = false;
		
		protected List<AnimationNode> endedAnimationNodes = new List<AnimationNode>();
		
		public ConcurrentAnimationNode(params AnimationNode[] concurrentAnimationNodes)
		{
			animationNodes = concurrentAnimationNodes.ToList();
			subEventStarted = false;
		}

        public override void Start()
        {
            base.Start();

            // Every child is restarted together, and the set of finished children is cleared, so
            // the node can be replayed.
            for (int i = 0; i < animationNodes.Count; i ++)
			{
                if (animationNodes[i] != null)
				    animationNodes[i].Start ();
			}

			endedAnimationNodes.Clear();
			subEventStarted = true;
        }
		
		/// <summary>
		/// Children already finished are skipped. Once all are done, the full budget comes back,
		/// and a parent sequence moves on.
		/// </summary>
		public override float AnimationUpdate(float remainingTime)
		{
			remainingTime = base.AnimationUpdate(remainingTime);

			float minimalRemainingTime = remainingTime;
			
			for (int i = 0; i < animationNodes.Count; i ++)
			{
                // The Contains check is a linear search, so each update costs up to children ×
                // finished children comparisons.
                if (animationNodes[i] != null && !endedAnimationNodes.Contains(animationNodes[i]))
                {
                    float currentRemainingTime = animationNodes[i].AnimationUpdate(remainingTime);
                    if (0.0f < currentRemainingTime)
                        endedAnimationNodes.Add(animationNodes[i]);
                    if (currentRemainingTime < minimalRemainingTime)
                        minimalRemainingTime = currentRemainingTime;
                }
			}

            // For example, Wait(1) and Wait(3) updated with 2: the first returns 1 and is marked
            // finished, the second returns 0, so 0 comes back. A later update of 1.5 gives the
            // second a leftover of 0.5, which is returned.
            return minimalRemainingTime;
        }
		
		
		public void AddNode(AnimationNode newAnimationNode)
		{
			animationNodes.Add(newAnimationNode);
			
			// A child added after Start is started at once, so it joins the running group with a
			// fresh state.
			if (subEventStarted)
				newAnimationNode.Start ();
		}
	}

    public class WaitingNode : AnimationNode
    {
        protected float remainingWaitingTime = 0;

        protected float waitingDuration = 0;

        public WaitingNode(float duration)
        {
            waitingDuration = duration;
        }

        public override void Start()
        {
            base.Start();

            remainingWaitingTime = waitingDuration;
        }

        /// <summary>
        /// Start must run first. Without it the counter is 0, and the first update returns the
        /// whole budget as if the wait were over.
        /// </summary>
        public override float AnimationUpdate(float remainingTime)
        {
            remainingTime = base.AnimationUpdate(remainingTime);

            remainingWaitingTime -= remainingTime;

            // The overshoot is the leftover. For example, a 1-second wait with 0.4 left, given
            // 0.5, returns 0.1.
            return remainingWaitingTime > 0 ? 0.0f : -remainingWaitingTime;
        }
    }

    public class BroadcastMessageNode : WaitingNode
    {
        protected string broadcastMessage = null;

        protected GameObject broadcastTarget = null;

        public BroadcastMessageNode(float delay, string message, GameObject target)
            : base(delay)
        {
            broadcastMessage = message;

            broadcastTarget = target;
        }


        public override void Start()
        {
            base.Start();
        }

        public override float AnimationUpdate(float remainingTime)
        {
            remainingTime = base.AnimationUpdate(remainingTime);

            // The message fires on the call where the delay finishes with positive leftover; the
            // container nodes do not update a finished child again.
            if (remainingTime > 0.0f && broadcastTarget != null && !String.IsNullOrEmpty(broadcastMessage))
            {
                // BroadcastMessage reaches the target and all its children. DontRequireReceiver
                // suppresses the error when no script has the method.
                broadcastTarget.BroadcastMessage(broadcastMessage, SendMessageOptions.DontRequireReceiver);
            }

            return remainingTime;
        }
    }

    public class SendMessageNode : WaitingNode
    {
        protected string sentMessage = null;

        protected GameObject sentTarget = null;

        public SendMessageNode(float delay, string message, GameObject target)
            : base(delay)
        {
            sentMessage = message;

            sentTarget = target;
        }


        public override void Start()
        {
            base.Start();
        }

        public override float AnimationUpdate(float remainingTime)
        {
            remainingTime = base.AnimationUpdate(remainingTime);

            if (remainingTime > 0.0f && sentTarget != null && !String.IsNullOrEmpty(sentMessage))
            {
                // SendMessage reaches only the components on the target itself, not its children.
                sentTarget.SendMessage(sentMessage, SendMessageOptions.DontRequireReceiver);
            }

            return remainingTime;
        }
    }

    public class GameObjectActivationNode : WaitingNode
    {
        protected bool newActivationState = false;

        protected GameObject gameObjectToActivate;

        public GameObjectActivationNode(float delay, GameObject target, bool shouldBecomeActive)
            : base(delay)
        {
            gameObjectToActivate = target;
            newActivationState = shouldBecomeActive;
        }


        public override void Start()
        {
            base.Start();
        }

        public override float AnimationUpdate(float remainingTime)
        {
            remainingTime = base.AnimationUpdate(remainingTime);

            // Activation is switched only once the delay has run out with time to spare; a missing
            // target is skipped silently.
            if (remainingTime > 0.0f && gameObjectToActivate != null)
            {
                gameObjectToActivate.SetActive(newActivationState);
            }

            return remainingTime;
        }
    }


    public class DebugLogNode : WaitingNode
    {
        protected string loggedString = null;

        public DebugLogNode(float delay, string message)
            : base(delay)
        {
            loggedString = message;
        }


        public override void Start()
        {
            base.Start();
        }

        public override float AnimationUpdate(float remainingTime)
        {
            remainingTime = base.AnimationUpdate(remainingTime);

            if (remainingTime > 0.0f && !String.IsNullOrEmpty(loggedString))
            {
                Debug.Log(loggedString);
            }

            return remainingTime;
        }
    }
}
