// Stand-in for UnityEngine.Input (Unity engine): the keyboard state. There is no keyboard, so a
// key is held only while a run or a test says so through the stand-in-only SetKey.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Input
    {
        private static readonly HashSet<KeyCode> s_heldKeys = new HashSet<KeyCode>();

        /// <summary>
        /// True while the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key)
        {
            return s_heldKeys.Contains(key);
        }

        /// <summary>
        /// Stand-in only: presses (true) or releases (false) the key.
        /// </summary>
        public static void SetKey(KeyCode key, bool held)
        {
            if (held)
            {
                s_heldKeys.Add(key);
            }
            else
            {
                s_heldKeys.Remove(key);
            }
        }
    }
}
