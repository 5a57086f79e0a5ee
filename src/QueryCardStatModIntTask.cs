/*
 * Base for actions that estimate how far a FortuneCard's tasks would move an int player stat. For
 * each task, OnExecute builds a fresh Query seeded from the stat's current value, has the
 * subclass's QueryTask run the task against it, and totals the Diffs. The total is stored in the
 * Diff blackboard parameter. The query captures the value a task sets without changing the real
 * stat.
 */
using System;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

public abstract class QueryCardStatModIntTask : ActionTaskCard
{
    /// <summary>
    /// Reads go to the real stat while writes are only recorded, so Diff is the would-be value
    /// minus the current value.
    /// </summary>
    public class Query : IStat<int>, IStat<float>
    {
        private IStat<int> m_source;
        private int m_value;

        public Query(IStat<int> a_sourceStat)
        {
            m_source = a_sourceStat;
            // Starting from the current value makes a task that sets nothing contribute 0.
            m_value = a_sourceStat.Get();
        }

        public int Diff
        {
            get { return m_value - Get(); }
        }

        public void Set(int a_value, Action<Agent> a_callback, IStatModSource a_source)
        {
            // The callback and source are ignored; only the value is stored.
            m_value = a_value;
        }

        float IStat<float>.Get()
        {
            return Get();
        }

        public bool Active
        {
            get { return true; }
        }

        public int Get()
        {
            return m_source.Get();
        }

        public void Set(float a_value, Action<Agent> a_callback, IStatModSource a_source)
        {
            // A float write truncates toward zero, so 7.9 is recorded as 7 and -2.5 as -2.
            Set((int) a_value, a_callback, a_source);
        }
    }

    protected override string info
    {
        get { return "Query " + agentInfo + " for " + PlayerStatName; }
    }

    protected abstract BBParameter<int> Diff { get; set; }

    protected abstract IStat<int> PlayerStat { get; }

    protected abstract string PlayerStatName { get; }

    protected override void OnExecute()
    {
        base.OnExecute();
        FortuneCard card = Card as FortuneCard;
        if (card != null && card.Fortune != null)
        {
            int diff = 0;
            foreach (Task task in card.Fortune.Tasks)
            {
                // A fresh query per task keeps each change relative to the real stat: from 10,
                // tasks setting 12 and 9 sum to 2 plus -1, giving 1.
                Query query = new Query(PlayerStat);
                QueryTask(task, query);
                diff += query.Diff;
            }

            // A non-fortune card, or one without a fortune, leaves Diff unchanged.
            Diff.value = diff;
        }

        EndAction();
    }

    protected abstract void QueryTask(Task a_task, Query a_query);
}
