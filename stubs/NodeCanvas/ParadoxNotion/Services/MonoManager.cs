// Stand-in for ParadoxNotion.Services.MonoManager (NodeCanvas library): the one hidden component that
// gives graphs and tasks the engine's frame loop: its Update raises onUpdate (running graphs and
// running actions tick there) and tasks start their coroutines on it.
using System;
using UnityEngine;

namespace ParadoxNotion.Services
{
    public class MonoManager : MonoBehaviour
    {
        private static MonoManager s_current;

        /// <summary>
        /// Raised once a frame.
        /// </summary>
        public event Action onUpdate;

        /// <summary>
        /// The manager, made (and kept across scene loads) on first use.
        /// </summary>
        public static MonoManager current
        {
            get
            {
                if (s_current == null)
                {
                    GameObject gameObject = new GameObject("_MonoManager");
                    DontDestroyOnLoad(gameObject);
                    s_current = gameObject.AddComponent<MonoManager>();
                }
                return s_current;
            }
        }

        private void Update()
        {
            Action handlers = onUpdate;
            if (handlers != null)
            {
                handlers();
            }
        }
    }
}
