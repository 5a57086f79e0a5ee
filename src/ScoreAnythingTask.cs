/*
 * Adds a fixed number of points to a chosen score category through the player, under the id
 * "generic".
 */
using UnityEngine;

using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;
using Fentera.Data;

[Category("Scoring")]
[Name("Add General Score")]
public class ScoreAnythingTask : ActionTask
{
    [SerializeField, HideInInspector] public BBParameter< ScoreCategoryEnum > m_scoreCategory = new BBParameter< ScoreCategoryEnum >();
    [SerializeField, HideInInspector] public BBParameter< int > m_quantity = new BBParameter< int >();

    protected override string info
    {
        get
        {
            string retVal = base.info;

            retVal += "\n add " + m_quantity + " points to " + m_scoreCategory;
            return retVal;
        }
    }

    protected override void OnExecute()
    {
        base.OnExecute();

        IStatModSource statModSource = null;
        // When the graph running this task implements IStatModSource, its source is passed along
        // with the score; otherwise null is passed.
        var statModSourceOwner = ownerSystem as IStatModSource;
        if( statModSourceOwner != null )
        {
            statModSource = statModSourceOwner.StatModSource;
        }

        Player.Instance.AddScore( m_scoreCategory.value, "generic", m_quantity.value, true, statModSource, OnScoreSet );
        // The action ends right after the request, so it does not wait for the OnScoreSet
        // callback.
        EndAction();
    }

    private void OnScoreSet()
    {
        EndAction();
    }
}
