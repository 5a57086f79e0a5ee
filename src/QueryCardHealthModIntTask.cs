/*
 * Fortune query for the Health stat with an int result. QueryTask runs a SetHealthIntTask or
 * SetHealthTask against the Query object instead of the player, so the base class can sum what
 * each would change. Any other task type leaves the query untouched and contributes 0.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Card/Fortune Query")]
[Name("Health (Int)")]
public class QueryCardHealthModIntTask : QueryCardStatModIntTask
{
    [SerializeField]
    [HideInInspector]
    public BBParameter<int> m_diff = new BBParameter<int>();

    protected override BBParameter<int> Diff
    {
        get { return m_diff; }
        set { m_diff = value; }
    }

    protected override IStat<int> PlayerStat
    {
        get { return Player.Instance.Health; }
    }

    protected override string PlayerStatName
    {
        get { return "Health"; }
    }

    protected override void QueryTask(Task a_task, Query a_query)
    {
        if (a_task is SetHealthIntTask) { ((SetHealthIntTask) a_task).ExecuteOn(a_query, null); }
        else if (a_task is SetHealthTask) { ((SetHealthTask) a_task).ExecuteOn(a_query, null); }
    }
}
