// Stand-in for UnityEngine.Event (Unity engine): a GUI event (a key or mouse action) and the one
// being handled now. The engine stand-in sends no GUI events, so Event.current is whatever a run
// or a test sets (null at start), as the engine's own setter allows.
namespace UnityEngine
{
    public sealed class Event
    {
        private static Event s_current;

        private EventType m_type = EventType.Ignore;
        private KeyCode m_keyCode = KeyCode.None;

        public static Event current
        {
            get { return s_current; }
            set { s_current = value; }
        }

        /// <summary>
        /// The event's type even where the GUI would filter it out: there is no filtering here.
        /// </summary>
        public EventType rawType
        {
            get { return m_type; }
        }

        public KeyCode keyCode
        {
            get { return m_keyCode; }
            set { m_keyCode = value; }
        }
    }
}
