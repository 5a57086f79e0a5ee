/*
 * Runs a condition task against each item of a list, using the item as the agent, and appends the
 * items that pass to a results list. Results are appended, not cleared, so earlier content stays.
 * The condition is exposed through ITaskHolder.
 */
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fentera.Data;

[Category("✫ Blackboard/Lists")]
public class FilterList<T> : ActionTask, ITaskHolder where T : class
{
    [SerializeField, HideInInspector] public ConditionTask m_condition;
    [SerializeField, HideInInspector] public BBParameter<List<T> > m_items = new BBParameter<List<T> >();
    [SerializeField, HideInInspector] public BBParameter<List<T> > m_results = new BBParameter<List<T> >();

    protected override string info
    {
        get
        {
            // Used when the source list is unbound or has no value.
            string source = "<b>?</b>";
            if (m_items != null && m_items.value != null)
                source = m_items.ToString();

            string condition = "NOTHING";

            if (m_condition != null)
                condition = m_condition.summaryInfo;

            return string.Format("Check <b>{0}</b>\non {1}", condition, source);
        }
    }

    protected override void OnExecute()
    {
        for (int i = 0; i < m_items.value.Count; ++i)
        {
            T item = m_items.value[i];
            // The item is wrapped as the agent, and the task's blackboards are passed so the
            // condition reads the same variables.
            if (m_condition.CheckCondition(Agent.Make(item), blackboard, nestedBlackboards))
                m_results.value.Add(item);
        }
        // Every item is checked synchronously before the action ends.
        EndAction();
    }

    public IEnumerable<Task> Tasks
    {
        get
        {
            yield return m_condition;
        }
    }
}
