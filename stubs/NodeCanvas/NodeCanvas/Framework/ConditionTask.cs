// Stand-in for NodeCanvas.Framework.ConditionTask (NodeCanvas library, the game's version): a
// condition. CheckCondition gives OnCheck on the given agent and blackboards, inverted when invert is
// set; a typed condition without its agent gives false.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NodeCanvas.Framework
{
    [Serializable]
    public abstract class ConditionTask : Task
    {
        [SerializeField]
        private bool _invert;

        public bool invert
        {
            get { return _invert; }
            set { _invert = value; }
        }

        public override string summaryInfo
        {
            get { return (_invert ? "!" : string.Empty) + info; }
        }

        public bool CheckCondition(Agent a_agent, IBlackboard a_blackboard, List<IBlackboard> a_nestedBlackboards)
        {
            if (!Set(a_agent, a_blackboard, a_nestedBlackboards))
            {
                return false;
            }
            bool result = OnCheck();
            return _invert ? !result : result;
        }

        protected virtual bool OnCheck()
        {
            return true;
        }

        /// <summary>
        /// Whether the condition could pass at all; true by default (the conditions that override
        /// it give their live check). A run takes only live checks (CheckCondition), and no code of
        /// the game asks whether a condition could pass, so the stand-in never calls it.
        /// </summary>
        protected virtual bool OnCheckPossibility()
        {
            return true;
        }
    }
}
