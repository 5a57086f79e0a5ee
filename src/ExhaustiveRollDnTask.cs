/*
 * Draws random integers from 0 to m_size minus 1 without replacement. The undrawn pool is kept in
 * a blackboard list, so successive runs produce every value once before any repeat. The pool
 * refills once it is empty.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System;
using UnityEngine;

[Name("Roll D(n) Task (Exhaustive)")]
public class ExhaustiveRollDnTask : ActionTask
{
    [SerializeField] private BBParameter<int> m_size = new BBParameter<int>();
    [SerializeField] private BBParameter<System.Collections.Generic.List<int> > m_values = new BBParameter<System.Collections.Generic.List<int> >();
    [SerializeField] private BBParameter<int> m_output = new BBParameter<int>();

    protected override void OnExecute()
    {
        base.OnExecute();
        // Example with size 3: the pool becomes {0,1,2}, three runs empty it in random order, and
        // the fourth run refills it.
        if (m_values.value.Count == 0)
        {
            m_values.value = new System.Collections.Generic.List<int>();
            for (int i = 0; i < m_size.value; ++i)
                m_values.value.Add(i);
        }
        // Range's int upper bound is exclusive, so the index is always within the current pool.
        int index = UnityEngine.Random.Range(0, m_values.value.Count);
        m_output.value = m_values.value[index];
        m_values.value.RemoveAt(index);
        EndAction();
    }
}
