/*
 * Editor task in the Companions category that points the inherited int stat-setting logic at the
 * companion's health and labels it Companion Health.
 */
using ParadoxNotion.Design;
using UnityEngine;

/// <summary>
/// Fi System
/// </summary>
[Category("Companions")]
[Name("Set Health (Int)")]
public class SetCompanionHealthIntTask : SetCompanionStatIntTask
{
    protected override IStat<int> Stat
    {
        get
        {
            return Player.Instance.CompanionCard.Stats.Health;
        }
    }

    public override string ValueAString
    {
        get
        {
            return "Companion Health";
        }
    }
}
