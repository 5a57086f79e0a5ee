/*
 * Overrides the score of the agent's card. It first saves the card's score before the change into
 * a blackboard parameter, so later steps can read it.
 */
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// This is used to modify card properties
/// </summary>
[Category("Scoring")]
[Name("Set Card Score")]
public class SetScoreTask : ActionTaskCard
{
    [SerializeField]
    [HideInInspector]
    public BBParameter<int> m_previousScore = new BBParameter<int>();

    [SerializeField]
    [HideInInspector]
    public BBParameter<int> m_newScore = new BBParameter<int>();

    protected override string info
    {
        get
        {
            var text = base.info;
            text += "\n set score on " + agentInfo + " to " + m_newScore.value;
            return text;
        }
    }

    protected override void OnExecute()
    {
        base.OnExecute();
        // With no agent, or an agent reporting IsNull, the card is left alone and the previous
        // score is reported as 0.
        if (agentObject == null || agentObject.IsNull)
        {
            m_previousScore.value = 0;
        }
        else
        {
            // The old score is read before the override is written, so m_previousScore holds the
            // value from before this change.
            m_previousScore.value = Card.ScoreValue;
            Card.CardData.ModifiedScoreValue = m_newScore.value;
        }
        EndAction();
    }
}
