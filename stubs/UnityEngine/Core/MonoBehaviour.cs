// Stand-in for UnityEngine.MonoBehaviour (Unity engine): the base of the scripts. The frame loop
// (EngineLoop) sends its messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate,
// OnDisable, OnDestroy) by reflection, private methods too. It runs coroutines (Scheduler) and
// delayed calls by name (Invoke). As in the engine, its coroutines stop when its object is
// deactivated or it is destroyed, not when it is only disabled; its Invokes stop when it is
// destroyed.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Awake has been sent.</summary>
        internal bool m_awoken;

        /// <summary>OnEnable has been sent, and no OnDisable since.</summary>
        internal bool m_enableNotified;

        /// <summary>Start has been sent.</summary>
        internal bool m_started;

        /// <summary>The running coroutines started on this behaviour.</summary>
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

        /// <summary>
        /// Starts a coroutine: runs it now up to its first yield, then resumes it as the frame loop
        /// finds what it waits for done. Logs an error and returns null on an inactive object.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (m_gameObject == null || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Scheduler.Start(this, routine);
        }

        /// <summary>Stops the coroutine of this behaviour that runs the enumerator.</summary>
        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                return;
            }
            foreach (Coroutine coroutine in m_coroutines.ToArray())
            {
                if (coroutine.Routine == routine)
                {
                    coroutine.Stop();
                }
            }
        }

        /// <summary>Stops the coroutine, if this behaviour started it.</summary>
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.Owner == this)
            {
                routine.Stop();
            }
        }

        /// <summary>
        /// Stops the coroutines started by method name. The engine stops by name only those started
        /// by name, and nothing here starts one so: the coroutines started from an enumerator keep
        /// running, as in the engine.
        /// </summary>
        public void StopCoroutine(string methodName)
        {
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in m_coroutines.ToArray())
            {
                coroutine.Stop();
            }
        }

        /// <summary>Calls the named method (no arguments) on this behaviour after time seconds of scaled time.</summary>
        public void Invoke(string methodName, float time)
        {
            Scheduler.Invoke(this, methodName, time);
        }

        public bool IsInvoking(string methodName)
        {
            return Scheduler.IsInvoking(this, methodName);
        }

        public void CancelInvoke()
        {
            Scheduler.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Scheduler.CancelInvoke(this, methodName);
        }
    }
}
