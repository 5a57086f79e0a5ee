/*
 * Editor task that points the inherited modifiable-int setting logic at the companion's max
 * health, read from Player.Instance each time Stat is used, and labels it Companion Max Health.
 */
using ParadoxNotion.Design;
using UnityEngine;

/// <summary>
/// Fi system
/// </summary>
[Category("Companions")]
[Name("Set Max Health (Int)")]
public class SetCompanionMaxHealthIntTask : SetCompanionStatModifiableIntTask
{
    protected override IModifiableIntStat Stat
    {
        get
        {
            return Player.Instance.CompanionCard.Stats.MaxHealth;
        }
    }

    protected override string StatName
    {
        get
        {
            return "Companion Max Health";
        }
    }
}
