/*
 * Adds the agent card's current ScoreValue to a chosen score category, keyed by the card data's
 * id. The action ends only through OnScoreSet. Player.AddScore calls it as its completion
 * callback, or OnExecute calls it directly when there is no agent card.
 */
using UnityEngine;

using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;
using Fentera.Data;

[Category("Scoring")]
[Name("Add Card Score")]
public class ScoreTask : ActionTaskCard
{
    [SerializeField, HideInInspector] public BBParameter< ScoreCategoryEnum > m_scoreCategory = new BBParameter< ScoreCategoryEnum >();

    protected override string info
    {
        get
        {
            string retVal = base.info;

            retVal += "\n add points from " + agentInfo + " to " + m_scoreCategory;
            return retVal;
        }
    }

    protected override void OnExecute()
    {
        base.OnExecute();

        // Both a missing agent and one whose IsNull reports true skip scoring.
        if( agentObject != null && agentObject.IsNull == false )
        {
            AddScore( Card, m_scoreCategory.value );
        }
        else 
        {
            OnScoreSet();
        }
    }

    private void AddScore( Card a_card, ScoreCategoryEnum a_category )
    {
        // Get Stat Modifier Source for this 
        IStatModSource statModSource = null;
        // The owning graph supplies the stat-mod source only when it implements IStatModSource;
        // otherwise null is passed.
        var statModSourceOwner = ownerSystem as IStatModSource;
        if( statModSourceOwner != null )
        {
            statModSource = statModSourceOwner.StatModSource;
        }

        var cardData = a_card.CardData;
        // OnScoreSet is the completion callback, so the action stays running until AddScore
        // invokes it.
        Player.Instance.AddScore( a_category, cardData.Id, a_card.ScoreValue, true, statModSource, OnScoreSet );
    }

    private void OnScoreSet()
    {
        EndAction();
    }
}
