/*
 * Editor task that points the inherited float stat-setting logic at the companion's health, read
 * from Player.Instance each time Stat is used, and labels it Companion Health.
 */
using ParadoxNotion.Design;
using UnityEngine;

/// <summary>
/// Fi task to set the health stat
/// </summary>
[Category("Companions")]
[Name("Set Health (Float)")]
public class SetCompanionHealthTask : SetCompanionStatFloatTask
{
    protected override IStat<float> Stat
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
