/*
 * Fortune query for the Food stat with a float result. QueryTask runs a SetFoodFloatTask or
 * SetFoodTask against the Query object instead of the player, so the base class can measure and
 * sum the change. Any other task type leaves the query untouched and adds 0.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Card/Fortune Query")]
[Name("Food (Float)")]
public class QueryCardFoodModFloatTask : QueryCardStatModFloatTask
{
    [SerializeField]
    [HideInInspector]
    public BBParameter<float> m_diff = new BBParameter<float>();

    protected override BBParameter<float> Diff
    {
        get { return m_diff; }
        set { m_diff = value; }
    }

    protected override IStat<float> PlayerStat
    {
        get { return Player.Instance.Food; }
    }

    protected override string PlayerStatName
    {
        get { return "Food"; }
    }

    protected override void QueryTask(Task a_task, Query a_query)
    {
        if (a_task is SetFoodFloatTask) { ((SetFoodFloatTask) a_task).ExecuteOn(a_query, null); }
        else if (a_task is SetFoodTask) { ((SetFoodTask) a_task).ExecuteOn(a_query, null); }
    }
}
