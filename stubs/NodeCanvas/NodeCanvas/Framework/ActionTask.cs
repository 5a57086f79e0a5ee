// Stand-in for NodeCanvas.Framework.ActionTask (NodeCanvas library, the game's version): an action.
// ExecuteAction starts a run (OnExecute); the run lasts until EndAction, which sets the status, calls
// OnStop, then OnEndAction and the run's callback. A run started with a callback gets OnUpdate every
// frame while it runs; a run started without one gets OnUpdate on each later ExecuteAction call.
using System;
using System.Collections.Generic;
using ParadoxNotion.Services;
using UnityEngine;

namespace NodeCanvas.Framework
{
    [Serializable]
    public abstract class ActionTask : Task
    {
        [NonSerialized]
        private Status m_status = Status.Resting;

        [NonSerialized]
        private bool m_isPaused;

        [NonSerialized]
        private float m_timeStarted;

        [NonSerialized]
        private Action<bool> m_callback;

        [NonSerialized]
        private MonoManager m_tickingOn;

        public bool isRunning
        {
            get { return m_status == Status.Running; }
        }

        public bool isPaused
        {
            get { return m_isPaused; }
        }

        /// <summary>
        /// Seconds since the current run started; 0 when not running.
        /// </summary>
        public float elapsedTime
        {
            get { return isRunning ? Time.time - m_timeStarted : 0f; }
        }

        /// <summary>
        /// Called by EndAction with its argument (null when the run was interrupted).
        /// </summary>
        public Action<bool?> OnEndAction { get; set; }

        /// <summary>
        /// Names of the icons that show the task; none by default.
        /// </summary>
        public virtual IEnumerable<string> IconNames
        {
            get { yield break; }
        }

        /// <summary>
        /// Problems with the task's blackboard names for the given owner; none by default.
        /// </summary>
        public virtual string StringBBValidate(GraphOwner a_owner)
        {
            return string.Empty;
        }

        /// <summary>
        /// This task and every task it holds (see Tasks).
        /// </summary>
        public IEnumerable<Task> GetTasks()
        {
            return Tasks;
        }

        /// <summary>
        /// Runs the action with the blackboards of its owner system, calling a_callback with the
        /// outcome when it ends.
        /// </summary>
        public void ExecuteAction(Agent a_agent, Action<bool> a_callback)
        {
            ITaskSystem owner = ownerSystem;
            if (owner != null)
            {
                ExecuteAction(a_agent, owner.blackboard, owner.nestedBlackboards, a_callback);
            }
            else
            {
                Agent agentToUse = a_agent ?? Agent.Null;
                ExecuteAction(agentToUse, agentToUse.GetComponent<IBlackboard>(), null, a_callback);
            }
        }

        /// <summary>
        /// Starts a run that is ticked every frame until it ends, then calls a_callback with true on
        /// success. While a run is going on a further call only lifts a pause. A typed task without
        /// its agent fails at once.
        /// </summary>
        public void ExecuteAction(Agent a_agent, IBlackboard a_blackboard, List<IBlackboard> a_nestedBlackboards, Action<bool> a_callback)
        {
            if (isRunning)
            {
                m_isPaused = false;
                return;
            }
            if (!Set(a_agent, a_blackboard, a_nestedBlackboards))
            {
                m_status = Status.Failure;
                if (a_callback != null)
                {
                    a_callback(false);
                }
                return;
            }
            m_callback = a_callback;
            Begin();
            if (isRunning && m_tickingOn != MonoManager.current)
            {
                m_tickingOn = MonoManager.current;
                m_tickingOn.onUpdate += Tick;
            }
        }

        /// <summary>
        /// Starts a run, or ticks (OnUpdate) the one going on, and gives the status after it.
        /// </summary>
        public Status ExecuteAction(Agent a_agent, IBlackboard a_blackboard, List<IBlackboard> a_nestedBlackboards)
        {
            if (isRunning)
            {
                m_isPaused = false;
                OnUpdate();
                return m_status;
            }
            if (!Set(a_agent, a_blackboard, a_nestedBlackboards))
            {
                m_status = Status.Failure;
                return m_status;
            }
            m_callback = null;
            Begin();
            return m_status;
        }

        public void EndAction()
        {
            EndAction(true);
        }

        /// <summary>
        /// Ends the run: Success for true, Failure for false or null (interrupted). Does nothing when
        /// not running.
        /// </summary>
        public void EndAction(bool? a_success)
        {
            if (!isRunning)
            {
                return;
            }
            m_isPaused = false;
            m_status = a_success == true ? Status.Success : Status.Failure;
            bool succeeded = m_status == Status.Success;
            Action<bool> callback = m_callback;
            m_callback = null;

            OnStop();

            Action<bool?> onEndAction = OnEndAction;
            if (onEndAction != null)
            {
                onEndAction(a_success);
            }
            if (callback != null)
            {
                callback(succeeded);
            }
        }

        public void PauseAction()
        {
            if (isRunning && !m_isPaused)
            {
                m_isPaused = true;
                OnPause();
            }
        }

        /// <summary>
        /// Forgets the last outcome (and a run going on) so the task can run again.
        /// </summary>
        public void ResetStatus()
        {
            m_status = Status.Resting;
            m_isPaused = false;
            m_callback = null;
        }

        protected virtual void OnExecute()
        {
        }

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnPause()
        {
        }

        private void Begin()
        {
            m_status = Status.Running;
            m_isPaused = false;
            m_timeStarted = Time.time;
            OnExecute();
        }

        private void Tick()
        {
            if (!isRunning)
            {
                if (m_tickingOn != null)
                {
                    m_tickingOn.onUpdate -= Tick;
                }
                m_tickingOn = null;
                return;
            }
            if (!m_isPaused)
            {
                OnUpdate();
            }
        }
    }
}
