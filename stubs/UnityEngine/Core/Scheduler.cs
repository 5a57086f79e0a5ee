// Part of the Unity engine stand-in (no engine counterpart): the running coroutines and the pending
// Invokes of all MonoBehaviours, which the frame loop (EngineLoop) resumes and calls at their points
// of the frame.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Scheduler
    {
        private sealed class PendingInvoke
        {
            public MonoBehaviour Owner;
            public string MethodName;
            public MethodInfo Method;
            public double Due;
        }

        /// <summary>Allowance for the float steps of the clock when a due time is compared with it.</summary>
        private const double k_timeEpsilon = 1e-5;

        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<PendingInvoke> s_invokes = new List<PendingInvoke>();

        /// <summary>Starts a coroutine of the behaviour and runs it up to its first yield.</summary>
        internal static Coroutine Start(MonoBehaviour a_owner, IEnumerator a_routine)
        {
            Coroutine coroutine = new Coroutine(a_owner, a_routine);
            s_coroutines.Add(coroutine);
            a_owner.m_coroutines.Add(coroutine);
            coroutine.Resume();
            return coroutine;
        }

        /// <summary>Resumes the coroutines that wait for the next frame, for time or for a done operation.</summary>
        internal static void ResumeDue()
        {
            foreach (Coroutine coroutine in s_coroutines.ToArray())
            {
                if (coroutine.IsDueThisFrame)
                {
                    coroutine.Resume();
                }
            }
            s_coroutines.RemoveAll(c => !c.IsRunning);
        }

        internal static void ResumeEndOfFrame()
        {
            foreach (Coroutine coroutine in s_coroutines.ToArray())
            {
                if (coroutine.IsWaitingForEndOfFrame)
                {
                    coroutine.Resume();
                }
            }
            s_coroutines.RemoveAll(c => !c.IsRunning);
        }

        internal static void StopAll(MonoBehaviour a_owner)
        {
            if (a_owner.m_coroutines.Count == 0)
            {
                return;
            }
            foreach (Coroutine coroutine in a_owner.m_coroutines.ToArray())
            {
                coroutine.Stop();
            }
        }

        internal static void Invoke(MonoBehaviour a_owner, string a_methodName, float a_delay)
        {
            MethodInfo method = Messages.Find(a_owner.GetType(), a_methodName);
            if (method == null)
            {
                Debug.LogError("Trying to Invoke method: " + a_owner.GetType().Name + "." + a_methodName + " couldn't be called.");
                return;
            }
            PendingInvoke pending = new PendingInvoke();
            pending.Owner = a_owner;
            pending.MethodName = a_methodName;
            pending.Method = method;
            pending.Due = Time.s_time + a_delay;
            s_invokes.Add(pending);
        }

        internal static bool IsInvoking(MonoBehaviour a_owner, string a_methodName)
        {
            foreach (PendingInvoke pending in s_invokes)
            {
                if (pending.Owner == a_owner && pending.MethodName == a_methodName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Cancels the behaviour's Invokes of the method, or all of them when a_methodName is null.</summary>
        internal static void CancelInvoke(MonoBehaviour a_owner, string a_methodName)
        {
            s_invokes.RemoveAll(p => ReferenceEquals(p.Owner, a_owner) && (a_methodName == null || p.MethodName == a_methodName));
        }

        /// <summary>Calls the Invokes whose time has come, in the order they were asked for.</summary>
        internal static void RunDueInvokes()
        {
            foreach (PendingInvoke pending in s_invokes.ToArray())
            {
                if (pending.Due > Time.s_time + k_timeEpsilon || !s_invokes.Contains(pending))
                {
                    continue;
                }
                s_invokes.Remove(pending);
                if (pending.Owner)
                {
                    Messages.Call(pending.Owner, pending.Method, null);
                }
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine coroutine in s_coroutines.ToArray())
            {
                coroutine.Stop();
            }
            s_coroutines.Clear();
            s_invokes.Clear();
        }
    }
}
