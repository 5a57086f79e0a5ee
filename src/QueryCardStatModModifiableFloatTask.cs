using System;
using NodeCanvas.Framework;

/// <summary>
/// Works out how a fortune card would change a modifiable player stat (base, offset or
/// multiplier, as Modifiable says), without changing it: each of the fortune's tasks is run
/// against a Query of the stat, and the changes add up into Diff.
/// </summary>
public abstract class QueryCardStatModModifiableFloatTask : ActionTaskCard
{
    public enum ModifiableType
    {
        Base,
        Offset,
        Multiplier,
    }

    /// <summary>
    /// Records what a setter writes and never writes to the source stat. The value is the base
    /// plus the offset, times the multiplier; Diff is that value minus the source's.
    /// </summary>
    public class Query : IModifiableFloatStat, IModifiableIntStat
    {
        private readonly IModifiableFloatStat m_source;
        private float m_base;
        private float m_offset;
        private float m_multiplier;

        public Query(IModifiableFloatStat a_source)
        {
            m_source = a_source;
            m_offset = a_source.GetOffset();
            m_multiplier = a_source.GetMultiplier();
            m_base = m_multiplier != 0f ? a_source.Get() / m_multiplier - m_offset : 0f;
        }

        public float Diff
        {
            get { return Get() - m_source.Get(); }
        }

        public bool Active
        {
            get { return true; }
        }

        public float Get()
        {
            return (m_base + m_offset) * m_multiplier;
        }

        public float GetOffset()
        {
            return m_offset;
        }

        public float GetMultiplier()
        {
            return m_multiplier;
        }

        /// <summary>
        /// Sets the value by its base, keeping the offset and multiplier. Each setter calls its
        /// callback back at once, as a stat does once it has changed.
        /// </summary>
        public void Set(float a_value, Action<Agent> a_callback, IStatModSource a_source)
        {
            m_base = m_multiplier != 0f ? a_value / m_multiplier - m_offset : 1f - m_offset;
            Done(a_callback, a_source);
        }

        public void SetOffset(float value, Action<Agent> a_callback, IStatModSource a_statModSource)
        {
            m_offset = value;
            Done(a_callback, a_statModSource);
        }

        public void SetMultiplier(float value, Action<Agent> a_callback, IStatModSource a_statModSource)
        {
            m_multiplier = value;
            Done(a_callback, a_statModSource);
        }

        private static void Done(Action<Agent> a_callback, IStatModSource a_source)
        {
            if (a_callback != null)
            {
                a_callback(Agent.Make(a_source));
            }
        }

        int IStat<int>.Get()
        {
            return (int)Get();
        }

        int IModifiableIntStat.GetOffset()
        {
            return (int)m_offset;
        }

        int IModifiableIntStat.GetMultiplier()
        {
            return (int)m_multiplier;
        }

        public void Set(int a_value, Action<Agent> a_callback, IStatModSource a_source)
        {
            Set((float)a_value, a_callback, a_source);
        }

        public void SetOffset(int value, Action<Agent> a_callback, IStatModSource a_statModSource)
        {
            SetOffset((float)value, a_callback, a_statModSource);
        }

        public void SetMultiplier(int value, Action<Agent> a_callback, IStatModSource a_statModSource)
        {
            SetMultiplier((float)value, a_callback, a_statModSource);
        }
    }

    public ModifiableType Modifiable;

    protected override string info
    {
        get { return "Query " + agentInfo + " for " + PlayerStatName + " " + Modifiable; }
    }

    protected abstract BBParameter<float> Diff { get; set; }

    protected abstract IModifiableFloatStat PlayerStat { get; }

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
                // Each task is measured from the live stat, so the diffs add up.
                Query query = new Query(PlayerStat);
                QueryTask(task, query);
                diff += query.Diff;
            }

            Diff.value = diff;
        }

        EndAction();
    }

    protected abstract void QueryTask(Task a_task, Query a_query);
}
