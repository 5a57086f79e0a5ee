using ParadoxNotion.Design;
using UnityEngine;

/// <summary>
/// Fi task to set the max health stat
/// </summary>
[Category("Companions")]
[Name("Set Max Health (Float)")]
public class SetCompanionMaxHealthTask : SetCompanionStatModifiableFloatTask
{
    protected override IModifiableFloatStat Stat
    {
        get
        {
            // Resolved on every access, so it always follows the player's current companion card.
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
