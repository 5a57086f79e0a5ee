// Stand-in for NodeCanvas.Framework.ActionList (NodeCanvas library): runs its active actions one after
// another on its own agent and blackboards. A failing action ends the list with failure; the list
// succeeds when all have succeeded.
using System;
using System.Collections.Generic;

namespace NodeCanvas.Framework
{
    [Serializable]
    public class ActionList : ActionTask
    {
        public List<ActionTask> actions = new List<ActionTask>();

        [NonSerialized]
        private int m_currentActionIndex;

        /// <summary>
        /// The index in actions of the action running now (or of the last one run).
        /// </summary>
        public int CurrentActionIndex
        {
            get { return m_currentActionIndex; }
        }

        protected override string info
        {
            get
            {
                if (actions.Count == 0)
                {
                    return "No Actions";
                }
                List<string> lines = new List<string>();
                for (int i = 0; i < actions.Count; i++)
                {
                    if (actions[i] != null && actions[i].isActive)
                    {
                        lines.Add(actions[i].summaryInfo);
                    }
                }
                return string.Join("\n", lines.ToArray());
            }
        }

        protected override void OnExecute()
        {
            m_currentActionIndex = 0;
            ExecuteCurrent();
        }

        /// <summary>
        /// An interrupted list interrupts the action it was running.
        /// </summary>
        protected override void OnStop()
        {
            ActionTask current = m_currentActionIndex < actions.Count ? actions[m_currentActionIndex] : null;
            if (current != null && current.isRunning)
            {
                current.EndAction(null);
            }
        }

        protected override void OnPause()
        {
            ActionTask current = m_currentActionIndex < actions.Count ? actions[m_currentActionIndex] : null;
            if (current != null)
            {
                current.PauseAction();
            }
        }

        private void ExecuteCurrent()
        {
            for (; m_currentActionIndex < actions.Count; m_currentActionIndex++)
            {
                ActionTask action = actions[m_currentActionIndex];
                if (action != null && action.isActive)
                {
                    int index = m_currentActionIndex;
                    action.ExecuteAction(agent, blackboard, nestedBlackboards, success => OnActionEnded(index, success));
                    return;
                }
            }
            EndAction(true);
        }

        private void OnActionEnded(int a_index, bool a_success)
        {
            if (!isRunning || a_index != m_currentActionIndex)
            {
                return;
            }
            if (!a_success)
            {
                EndAction(false);
                return;
            }
            m_currentActionIndex++;
            ExecuteCurrent();
        }
    }
}
