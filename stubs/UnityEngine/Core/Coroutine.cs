// Stand-in for UnityEngine.Coroutine (Unity engine): a running coroutine, which another coroutine
// may yield to wait for its end. It steps its enumerator and keeps what the last yield waits for:
// the next frame (null or any other value), WaitForSeconds (scaled time), WaitForSecondsRealtime,
// WaitForEndOfFrame, another Coroutine, a nested enumerator (started at once as a coroutine of the
// same behaviour, then waited for) or an AsyncOperation. A coroutine waiting for another resumes at
// once when that one ends, and goes straight on when it yields one that has already ended; one that
// is stopped never ends, so what waits for it stays waiting, as in the engine. An exception from the enumerator is logged and stops the coroutine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        private enum WaitKind
        {
            NextFrame,
            ScaledTime,
            Realtime,
            EndOfFrame,
            Child,
            Operation,
        }

        /// <summary>Allowance for the float steps of the clock when a timed wait is compared with it.</summary>
        private const double k_timeEpsilon = 1e-5;

        private readonly MonoBehaviour m_owner;
        private readonly IEnumerator m_routine;
        private readonly List<Coroutine> m_waiters = new List<Coroutine>();
        private WaitKind m_wait;
        private int m_frame;
        private double m_until;
        private Coroutine m_child;
        private AsyncOperation m_operation;
        private bool m_finished;
        private bool m_stopped;

        internal Coroutine(MonoBehaviour a_owner, IEnumerator a_routine)
        {
            m_owner = a_owner;
            m_routine = a_routine;
        }

        internal MonoBehaviour Owner
        {
            get { return m_owner; }
        }

        internal IEnumerator Routine
        {
            get { return m_routine; }
        }

        internal bool IsRunning
        {
            get { return !m_finished && !m_stopped; }
        }

        /// <summary>Waits for the next frame, for time, or for an operation that is now done.</summary>
        internal bool IsDueThisFrame
        {
            get
            {
                if (!IsRunning || Time.frameCount <= m_frame)
                {
                    return false;
                }
                switch (m_wait)
                {
                    case WaitKind.NextFrame:
                        return true;
                    case WaitKind.ScaledTime:
                        return Time.s_time + k_timeEpsilon >= m_until;
                    case WaitKind.Realtime:
                        return Time.s_unscaledTime + k_timeEpsilon >= m_until;
                    case WaitKind.Operation:
                        return m_operation.isDone;
                    default:
                        return false;
                }
            }
        }

        internal bool IsWaitingForEndOfFrame
        {
            get { return IsRunning && m_wait == WaitKind.EndOfFrame; }
        }

        /// <summary>
        /// Runs the enumerator up to its next yield, or to its end; a yield of a coroutine that has
        /// already ended goes on at once.
        /// </summary>
        internal void Resume()
        {
            bool goOn = true;
            while (goOn && IsRunning)
            {
                m_child = null;
                m_operation = null;

                bool more;
                object yielded = null;
                try
                {
                    more = m_routine.MoveNext();
                    if (more)
                    {
                        yielded = m_routine.Current;
                    }
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    Stop();
                    return;
                }

                if (!IsRunning)
                {
                    return;
                }
                if (!more)
                {
                    Finish();
                    return;
                }
                goOn = WaitFor(yielded);
            }
        }

        /// <summary>
        /// Keeps what the yield waits for; true when that is a coroutine that has already ended.
        /// </summary>
        private bool WaitFor(object a_yielded)
        {
            m_frame = Time.frameCount;
            m_wait = WaitKind.NextFrame;

            WaitForSeconds waitForSeconds = a_yielded as WaitForSeconds;
            WaitForSecondsRealtime waitForSecondsRealtime = a_yielded as WaitForSecondsRealtime;
            Coroutine coroutine = a_yielded as Coroutine;
            AsyncOperation operation = a_yielded as AsyncOperation;
            IEnumerator enumerator = a_yielded as IEnumerator;

            if (waitForSeconds != null)
            {
                m_wait = WaitKind.ScaledTime;
                m_until = Time.s_time + waitForSeconds.m_seconds;
            }
            else if (waitForSecondsRealtime != null)
            {
                m_wait = WaitKind.Realtime;
                m_until = Time.s_unscaledTime + waitForSecondsRealtime.m_seconds;
            }
            else if (a_yielded is WaitForEndOfFrame)
            {
                m_wait = WaitKind.EndOfFrame;
            }
            else if (coroutine != null)
            {
                return WaitForChild(coroutine);
            }
            else if (operation != null)
            {
                m_wait = WaitKind.Operation;
                m_operation = operation;
            }
            else if (enumerator != null)
            {
                return WaitForChild(Scheduler.Start(m_owner, enumerator));
            }
            return false;
        }

        /// <summary>
        /// Waits for a running coroutine; true for one that has already ended (a stopped one lets
        /// this go on next frame).
        /// </summary>
        private bool WaitForChild(Coroutine a_child)
        {
            if (a_child.IsRunning)
            {
                m_wait = WaitKind.Child;
                m_child = a_child;
                a_child.m_waiters.Add(this);
            }
            return a_child.m_finished;
        }

        private void Finish()
        {
            m_finished = true;
            m_owner.m_coroutines.Remove(this);

            Coroutine[] waiters = m_waiters.ToArray();
            m_waiters.Clear();
            foreach (Coroutine waiter in waiters)
            {
                if (waiter.IsRunning && waiter.m_wait == WaitKind.Child && waiter.m_child == this)
                {
                    waiter.Resume();
                }
            }
        }

        internal void Stop()
        {
            if (!IsRunning)
            {
                return;
            }
            m_stopped = true;
            m_owner.m_coroutines.Remove(this);
        }
    }
}
