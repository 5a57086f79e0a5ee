/*
 * Base for actions that estimate how far a FortuneCard's tasks would move a float player stat. For
 * each task, OnExecute makes a fresh Query seeded from the stat's current value and lets the
 * subclass's QueryTask run the task against it. It then adds that query's Diff to a running total,
 * which is written to the Diff blackboard parameter. Query records whatever value a task sets
 * without passing it to the real stat.
 */
using System;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

public abstract class QueryCardStatModFloatTask : ActionTaskCard
{
    /// <summary>
    /// Records the value a task would set while reads still come from the real stat; Diff is the
    /// recorded value minus the current one.
    /// </summary>
    public class Query : IStat<float>, IStat<int>
    {
        private IStat<float> m_source;
        private float m_value;

        public Query(IStat<float> a_sourceStat)
        {
            m_source = a_sourceStat;
            // Seeding with the current value makes Diff 0 for a task that never calls Set.
            m_value = a_sourceStat.Get();
        }

        public float Diff
        {
            get { return m_value - Get(); }
        }

        public void Set(int a_value, Action<Agent> a_callback, IStatModSource a_source)
        {
            Set((float) a_value, a_callback, a_source);
        }

        int IStat<int>.Get()
        {
            // The int view truncates toward zero, so 7.9 reads as 7.
            return (int) Get();
        }

        public bool Active
        {
            get { return true; }
        }

        public void Set(float a_value, Action<Agent> a_callback, IStatModSource a_source)
        {
            // Only the value is kept; the callback and source are ignored, so no callbacks run
            // during a query.
            m_value = a_value;
        }

        public float Get()
        {
            return m_source.Get();
        }
    }

    protected override string info
    {
        get { return "Query " + agentInfo + " for " + PlayerStatName; }
    }

    protected abstract BBParameter<float> Diff { get; set; }

    protected abstract IStat<float> PlayerStat { get; }

    protected abstract string PlayerStatName { get; }

    protected override void OnExecute()
    {
        base.OnExecute();
        FortuneCard card = Card as FortuneCard;
        if (card != null && card.Fortune != null)
        {
            float diff = 0f;
            foreach (Task task in card.Fortune.Tasks)
            {
                // Each task gets its own query, so changes are measured against the real stat and
                // do not compound: from 10, tasks setting 13 and 8 give 3 plus -2, a total of 1.
                Query query = new Query(PlayerStat);
                QueryTask(task, query);
                diff += query.Diff;
            }

            // If the card is not a FortuneCard or has no fortune, Diff keeps its old value.
            Diff.value = diff;
        }

        EndAction();
    }

    protected abstract void QueryTask(Task a_task, Query a_query);
}
