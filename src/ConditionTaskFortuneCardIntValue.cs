/*
 * Card condition that predicts how much a fortune card's tasks change one player stat (health,
 * food or gold) and compares that total with an int parameter. For each task of the fortune,
 * QueryValue builds a query over the chosen stat. QueryTask then passes the query to the matching
 * set-stat task's ExecuteOn, and the query's Diff is added to a running sum. OnCheck applies the
 * chosen comparison to the sum. Non-fortune cards and cards without a Fortune fail.
 */
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;
using ParadoxNotion.Serialization;
using UnityEngine;

/// <summary>
/// Checks what the fortune card's int value will be
/// </summary>
[Name("Fortune Value")]
[Category("Card")]
public class ConditionTaskFortuneCardIntValue : ConditionTaskCard
{
    ///----------------------------------------------------------------------------------------------

    public enum CheckType
    {
        Equal,
        LessThan,
        LessThanEqual,
        GreaterThan,
        GreaterThanEqual
    }

    /// <summary>
    /// Selects the stat read by PlayerStat, the label in PlayerStatName and the task types
    /// QueryTask accepts; Gold is the default and the fallback in each switch.
    /// </summary>
    public enum StatType
    {
        Health,
        Food,
        Gold
    }

    [SerializeField, HideInInspector]
    public CheckType m_checkType;
    [SerializeField, HideInInspector]
    public BBParameter<int> m_value;
    [SerializeField, HideInInspector]
    public StatType m_statType = StatType.Gold;


    /// <summary>
    /// The player's live stat object given to each new query; unknown StatType values fall through
    /// to Gold.
    /// </summary>
    protected IStat<int> PlayerStat
    {
        get
        {
            switch (m_statType)
            {
                case StatType.Health:
                    return Player.Instance.Health;
                case StatType.Food:
                    return Player.Instance.Food;
                case StatType.Gold:
                default:
                    return Player.Instance.Gold;
            }
        }
    }

    protected string PlayerStatName
    {
        get
        {
            switch (m_statType)
            {
                case StatType.Health:
                    return "Health";
                case StatType.Food:
                    return "Food";
                case StatType.Gold:
                default:
                    return "Gold";
            }
        }
    }

    /// <summary>
    /// Each stat accepts two task types. Any other task, such as a food task while checking gold,
    /// never receives the query, so that query's Diff stays as constructed.
    /// </summary>
    protected void QueryTask(Task a_task, QueryCardStatModIntTask.Query a_query)
    {
        switch (m_statType)
        {
            case StatType.Health:
                if (a_task is SetHealthIntTask)
                {
                    ((SetHealthIntTask)a_task).ExecuteOn(a_query, null);
                }
                else if (a_task is SetHealthTask)
                {
                    ((SetHealthTask)a_task).ExecuteOn(a_query, null);
                }
                break;
            case StatType.Food:
                if (a_task is SetFoodTask)
                {
                    ((SetFoodTask)a_task).ExecuteOn(a_query, null);
                }
                else if (a_task is SetFoodFloatTask)
                {
                    ((SetFoodFloatTask)a_task).ExecuteOn(a_query, null);
                }
                break;
            case StatType.Gold:
            default:
                if (a_task is SetGoldTask)
                {
                    ((SetGoldTask)a_task).ExecuteOn(a_query, null);
                }
                else if (a_task is SetGoldFloatTask)
                {
                    ((SetGoldFloatTask)a_task).ExecuteOn(a_query, null);
                }
                break;
        }
    }

    /// <summary>
    /// Check the fortune card's int value if it matches the target value
    /// </summary>
    protected override bool OnCheck()
    {
        // A fortune card without a Fortune fails here before any query runs.
        FortuneCard fortuneCard = Card as FortuneCard;
        if (fortuneCard == null || fortuneCard.Fortune == null)
        {
            return false;
        }

        // Total predicted change, e.g. two tasks whose queries report diffs of 5 and -2 give 3,
        // which is then compared with m_value.
        float value = QueryValue(fortuneCard);

        switch (m_checkType)
        {
            case CheckType.Equal:
                return value == m_value.value;
            case CheckType.LessThan:
                return value < m_value.value;
            case CheckType.LessThanEqual:
                return value <= m_value.value;
            case CheckType.GreaterThan:
                return value > m_value.value;
            case CheckType.GreaterThanEqual:
                return value >= m_value.value;
            default:
                throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// A fresh query per task measures each task against the stat separately before the diffs are
    /// summed. It returns 0 for a null card, a missing fortune, or an empty task list.
    /// </summary>
    protected int QueryValue(FortuneCard a_card)
    {
        int value = 0;

        FortuneCard fortuneCard = a_card;
        if (fortuneCard != null && fortuneCard.Fortune != null)
        {
            foreach (Task task in fortuneCard.Fortune.Tasks)
            {
                QueryCardStatModIntTask.Query query = new QueryCardStatModIntTask.Query(PlayerStat);
                QueryTask(task, query);
                value += query.Diff;
            }
        }
        return value;
    }


    /// <summary>
    /// Display information in nodecanvas
    /// </summary>
    protected override string info
    {
        get
        {
            // The label follows the selected stat, e.g. Food with LessThan and 0 reads "Fortune
            // Food value is less than 0".
            switch (m_checkType)
            {
                case CheckType.Equal:
                    return "Fortune " + PlayerStatName + " value is equal to " + m_value.value;
                case CheckType.LessThan:
                    return "Fortune " + PlayerStatName + " value is less than " + m_value.value;
                case CheckType.LessThanEqual:
                    return "Fortune " + PlayerStatName + " value is less than or equal to " + m_value.value;
                case CheckType.GreaterThan:
                    return "Fortune " + PlayerStatName + " value is greater than " + m_value.value;
                case CheckType.GreaterThanEqual:
                    return "Fortune " + PlayerStatName + " value is greater than or equal to " + m_value.value;
                default:
                    throw new System.NotSupportedException();
            }
        }
    }
}
