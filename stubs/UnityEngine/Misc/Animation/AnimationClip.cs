// Stand-in for UnityEngine.AnimationClip (Unity engine): an animation asset with a name, a length
// in seconds and its animation events. It holds no curves, so sampling it poses nothing. An
// Animator or Animation playing it sends its events as their times are passed.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        private float m_length;
        private readonly List<AnimationEvent> m_events = new List<AnimationEvent>();

        public float length
        {
            get { return m_length; }
            // Stand-in only: the engine derives the length from the asset's curves.
            set { m_length = value; }
        }

        public void AddEvent(AnimationEvent evt)
        {
            int index = m_events.Count;
            while (index > 0 && m_events[index - 1].time > evt.time)
            {
                index--;
            }
            m_events.Insert(index, evt);
        }

        public void SampleAnimation(GameObject go, float time)
        {
        }

        /// <summary>
        /// Sends the events whose time lies after a_from (or at it, on the first update) and up to
        /// a_to: each event's functionName message, with the event, to the behaviours on the object.
        /// </summary>
        internal void SendEvents(GameObject a_gameObject, float a_from, float a_to, bool a_first)
        {
            foreach (AnimationEvent evt in m_events.ToArray())
            {
                if ((evt.time > a_from || (a_first && evt.time == a_from)) && evt.time <= a_to)
                {
                    Messages.SendToObject(a_gameObject, evt.functionName, evt, true);
                }
            }
        }
    }
}
