/*
 * Runs queued ISequencable steps one after another and calls a callback when none remain. Each
 * started step receives Next as its completion callback, so the chain only advances when the step
 * invokes it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Sequence
{
    public static Sequence Begin(System.Collections.Generic.IEnumerable<ISequencable> a_sequencables, System.Action a_callback)
    {
        Sequence sequence = new Sequence();
		
		foreach (ISequencable sequencable in a_sequencables)
		{
			sequence.Add(sequencable);
		}

		// This is set before Next runs, because an empty or all-invalid input ends at once and
		// fires the callback before Begin returns.
		sequence.m_callback = a_callback;
        sequence.Next();
        return sequence;
    }

	void Add(ISequencable a_sequencable)
	{
		m_queue.Enqueue(a_sequencable);
	}

    void Next()
    {
        m_current = null;

        if (m_queue.Count == 0)
        {
            End();
            return;
        }

		// Validity is tested when a step is dequeued, not when it is added, and invalid steps are
		// dropped without being begun.
		while (m_current == null && m_queue.Count > 0)
		{
			ISequencable sequencable = m_queue.Dequeue();
			if (sequencable.IsValid())
			{
				m_current = sequencable;
			}
		}

		if (m_current != null)
		{
			m_current.Begin(Next);
		}
		else
		{
			End();
		}
    }

    void End()
    {
        if (m_callback != null)
        {
            m_callback();
        }
    }

    ISequencable m_current;
    System.Action m_callback;
    Queue<ISequencable> m_queue = new Queue<ISequencable>();
}
