/*
 * Applies the mark resolved from m_mark to the task's Card when there is one. The action ends in
 * the same frame either way.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Card")]
[Name("Mark Card")]
public class MarkCardTask : ActionTaskCard
{
    [BlackboardOnly]
    public BBParameter<CardMarkLink> m_mark = new BBParameter<CardMarkLink>();

    protected override void OnExecute()
    {
        Card card = Card;
        
        if (card != null)
        {
            card.SetMark(m_mark.value.Resolve());
        }

        EndAction();
    }
}
