// Stand-in for NodeCanvas.Framework.ConditionList (NodeCanvas library): passes when every active
// condition in it passes on the list's agent and blackboards (an empty list passes).
using System;
using System.Collections.Generic;

namespace NodeCanvas.Framework
{
    [Serializable]
    public class ConditionList : ConditionTask
    {
        public List<ConditionTask> conditions = new List<ConditionTask>();

        protected override string info
        {
            get
            {
                if (conditions.Count == 0)
                {
                    return "No Conditions";
                }
                List<string> lines = new List<string>();
                for (int i = 0; i < conditions.Count; i++)
                {
                    if (conditions[i] != null && conditions[i].isActive)
                    {
                        lines.Add(conditions[i].summaryInfo);
                    }
                }
                return string.Join("\n", lines.ToArray());
            }
        }

        /// <summary>
        /// All active conditions must always pass here; the NodeCanvas list can also be set to pass
        /// on any one.
        /// </summary>
        protected override bool OnCheck()
        {
            for (int i = 0; i < conditions.Count; i++)
            {
                ConditionTask condition = conditions[i];
                if (condition != null && condition.isActive && !condition.CheckCondition(agent, blackboard, nestedBlackboards))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
