// Part of the Unity engine stand-in, with no engine counterpart: the engine's player loop, which the
// start and the tests drive. RunFrame runs one frame of fixed length FrameTime: Start for the
// behaviours not yet started, FixedUpdate (once per FrameTime of scaled time), Update, the
// coroutines whose wait is over, the Invokes that are due, the animation update (each enabled
// Animator and Animation on an active object advances what it plays and sends the events it passes,
// then OnAnimatorMove goes to the behaviours on the object of each Animator), LateUpdate, the end-of-frame coroutines,
// the Destroys asked for, the scene loads and unloads asked for, then the clock moves on. (Awake and
// OnEnable are sent when objects are made, added or activated, not here.) Reset clears everything
// for a clean test; CreatePrefab makes a prefab, which lies in no scene.
using System;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private const float k_defaultFrameTime = 1f / 60f;

        /// <summary>Allowance for the float steps of the clock when fixed steps are counted.</summary>
        private const double k_timeEpsilon = 1e-5;

        private static float s_frameTime = k_defaultFrameTime;
        private static double s_fixedTimeOwed;
        private static bool s_inFrame;
        private static bool s_quitRequested;
        private static bool s_quitSent;

        /// <summary>The length of a frame of unscaled time, in seconds (default 1/60); also the fixed step.</summary>
        public static float FrameTime
        {
            get { return s_frameTime; }
            set { s_frameTime = value; }
        }

        /// <summary>Application.Quit has been called; OnApplicationQuit has gone out at the end of that frame.</summary>
        public static bool QuitRequested
        {
            get { return s_quitRequested; }
        }

        /// <summary>Runs one frame.</summary>
        public static void RunFrame()
        {
            if (s_inFrame)
            {
                throw new InvalidOperationException("EngineLoop.RunFrame was called from within a frame.");
            }
            s_inFrame = true;
            try
            {
                RunStarts();

                s_fixedTimeOwed += Time.deltaTime;
                while (s_fixedTimeOwed + k_timeEpsilon >= s_frameTime && s_frameTime > 0f)
                {
                    s_fixedTimeOwed -= s_frameTime;
                    Time.s_inFixedStep = true;
                    try
                    {
                        SendToStarted("FixedUpdate");
                    }
                    finally
                    {
                        Time.s_inFixedStep = false;
                    }
                    Time.s_fixedTime += s_frameTime;
                }

                SendToStarted("Update");
                Scheduler.ResumeDue();
                Scheduler.RunDueInvokes();
                UpdateAnimations();
                SendToStarted("LateUpdate");
                Scheduler.ResumeEndOfFrame();

                Registry.ProcessPendingDestroys();
                SceneManager.ProcessPending();
                Registry.ProcessPendingDestroys();

                if (s_quitRequested && !s_quitSent)
                {
                    s_quitSent = true;
                    SendToAll("OnApplicationQuit");
                    Application.SetPlaying(false);
                }

                Time.s_frameCount++;
                Time.s_time += Time.deltaTime;
                Time.s_unscaledTime += s_frameTime;
                Registry.Compact();
            }
            finally
            {
                s_inFrame = false;
            }
        }

        public static void RunFrames(int a_count)
        {
            for (int i = 0; i < a_count; i++)
            {
                RunFrame();
            }
        }

        /// <summary>
        /// Destroys every object (scene objects with their OnDisable and OnDestroy), forgets the
        /// scenes (leaving one empty one), the coroutines, Invokes, registered resources, the loaded
        /// and registered asset bundles, the PlayerPrefs read so far and the keys held, and sets the clock back to
        /// zero. FrameTime and the files in the data folder stay as they are.
        /// </summary>
        public static void Reset()
        {
            Scheduler.Clear();
            foreach (GameObject gameObject in Registry.GameObjects.ToArray())
            {
                if (!gameObject.IsDestroyed && gameObject.transform.ParentRaw == null && !gameObject.IsAsset)
                {
                    Lifecycle.Destroy(gameObject);
                }
            }
            Scheduler.Clear();
            Registry.Clear();
            SceneManager.Reset();
            Resources.Clear();
            AssetBundle.Clear();
            PlayerPrefs.ClearCache();
            Input.Clear();
            Time.Reset();
            s_fixedTimeOwed = 0.0;
            s_quitRequested = false;
            s_quitSent = false;
            Application.SetPlaying(true);
        }

        /// <summary>
        /// Makes a prefab: a GameObject in no scene, which gets no messages and isn't found by
        /// FindObjectsOfType, to build up (children parented to it join it) and Instantiate.
        /// </summary>
        public static GameObject CreatePrefab(string a_name)
        {
            return new GameObject(a_name, 0);
        }

        internal static void RequestQuit()
        {
            s_quitRequested = true;
        }

        /// <summary>Sends Start to the behaviours that are enabled on active objects and not yet started.</summary>
        private static void RunStarts()
        {
            bool startedAny = true;
            while (startedAny)
            {
                startedAny = false;
                MonoBehaviour[] behaviours = Registry.Behaviours.ToArray();
                foreach (MonoBehaviour behaviour in behaviours)
                {
                    if (behaviour.m_started || !behaviour.m_awoken || behaviour.IsDestroyed || !behaviour.isActiveAndEnabled)
                    {
                        continue;
                    }
                    behaviour.m_started = true;
                    startedAny = true;
                    MethodInfo start = Messages.Find(behaviour.GetType(), "Start");
                    if (start == null)
                    {
                        continue;
                    }
                    System.Collections.IEnumerator routine = Messages.Call(behaviour, start, null) as System.Collections.IEnumerator;
                    if (routine != null && !behaviour.IsDestroyed && behaviour.gameObject.activeInHierarchy)
                    {
                        behaviour.StartCoroutine(routine);
                    }
                }
            }
        }

        /// <summary>Sends the message to the started behaviours that are enabled on active objects.</summary>
        private static void SendToStarted(string a_message)
        {
            MonoBehaviour[] behaviours = Registry.Behaviours.ToArray();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.m_started && !behaviour.IsDestroyed && behaviour.isActiveAndEnabled)
                {
                    Messages.Send(behaviour, a_message);
                }
            }
        }

        /// <summary>
        /// The animation update: each Animator and Animation enabled on an active object advances
        /// what it plays by the frame's deltaTime, sending the animation events it passes; each
        /// Animator then sends OnAnimatorMove to the started, enabled behaviours on its object.
        /// </summary>
        private static void UpdateAnimations()
        {
            foreach (Object found in Registry.FindAll(typeof(Animation), false))
            {
                Animation animation = (Animation)found;
                if (!animation.IsDestroyed && animation.isActiveAndEnabled)
                {
                    animation.UpdateAnimation(Time.deltaTime);
                }
            }
            foreach (Object found in Registry.FindAll(typeof(Animator), false))
            {
                Animator animator = (Animator)found;
                if (animator.IsDestroyed || !animator.isActiveAndEnabled)
                {
                    continue;
                }
                animator.UpdateAnimation(Time.deltaTime);
                if (animator.IsDestroyed || !animator.isActiveAndEnabled)
                {
                    continue;
                }
                foreach (Component component in animator.gameObject.m_components.ToArray())
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if (behaviour != null && behaviour.m_started && !behaviour.IsDestroyed && behaviour.isActiveAndEnabled)
                    {
                        Messages.Send(behaviour, "OnAnimatorMove");
                    }
                }
            }
        }

        private static void SendToAll(string a_message)
        {
            MonoBehaviour[] behaviours = Registry.Behaviours.ToArray();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.IsDestroyed && behaviour.m_gameObject != null && !behaviour.m_gameObject.IsAsset)
                {
                    Messages.Send(behaviour, a_message);
                }
            }
        }
    }
}
