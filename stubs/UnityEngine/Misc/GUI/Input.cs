// Stand-in for UnityEngine.Input (Unity engine): the keyboard state. There is no keyboard, so a
// key is held only while a run or a test says so through the stand-in-only SetKey. A key pressed
// or released between frames counts as pressed (GetKeyDown) or released (GetKeyUp) during the next
// frame, as the engine counts a key's change in the frame that sees it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Input
    {
        private static readonly HashSet<KeyCode> s_heldKeys = new HashSet<KeyCode>();
        // The frame in which each key's last press or release counts.
        private static readonly Dictionary<KeyCode, int> s_downFrames = new Dictionary<KeyCode, int>();
        private static readonly Dictionary<KeyCode, int> s_upFrames = new Dictionary<KeyCode, int>();

        /// <summary>
        /// True while the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key)
        {
            return s_heldKeys.Contains(key);
        }

        /// <summary>
        /// True during the frame the key was pressed in.
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            int frame;
            return s_downFrames.TryGetValue(key, out frame) && frame == Time.frameCount;
        }

        /// <summary>
        /// True during the frame the key was released in.
        /// </summary>
        public static bool GetKeyUp(KeyCode key)
        {
            int frame;
            return s_upFrames.TryGetValue(key, out frame) && frame == Time.frameCount;
        }

        /// <summary>
        /// Releases every key and forgets their presses (EngineLoop.Reset).
        /// </summary>
        internal static void Clear()
        {
            s_heldKeys.Clear();
            s_downFrames.Clear();
            s_upFrames.Clear();
        }

        /// <summary>
        /// Stand-in only: presses (true) or releases (false) the key.
        /// </summary>
        public static void SetKey(KeyCode key, bool held)
        {
            if (held)
            {
                if (s_heldKeys.Add(key))
                {
                    s_downFrames[key] = Time.frameCount;
                }
            }
            else if (s_heldKeys.Remove(key))
            {
                s_upFrames[key] = Time.frameCount;
            }
        }
    }
}
