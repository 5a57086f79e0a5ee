using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

/// <summary>
/// Checks if the rule changes for the given faction can still take place
/// </summary>
[Category("Rule Changes")]
[Name("Can Apply Next Faction Rule Change")]
public class ConditionTaskCanApplyNextFactionRuleChanges : ConditionTask
{
    #region Parameters

    [SerializeField, HideInInspector]
    public BBParameter<CreatureType> m_faction = new BBParameter<CreatureType>();

    #endregion

    #region NodeCanvas Framework Implementation

    /// <summary>
    /// Display info in NodeCanvas UI
    /// </summary>
    protected override string info
    {
        get { return "Can apply next faction rule changes for " + m_faction; }
    }

    #endregion

    /// <summary>
    /// Gets called whenever we perform the check
    /// </summary>
    /// <returns></returns>
    protected override bool OnCheck()
    {
        FactionRuleChanges factionRules = FactionRuleChanges.Instance;
        // Without a rule change manager, nothing can apply.
        if (factionRules == null)
        {
            return false;
        }

        // Asked for none faction, short-circuit it
        if (m_faction.value == CreatureType.None)
        {
            // Without this return, the loop below would match no flag and return true.
            return false;
        }

        // The faction is treated as flags, and every flag set in it must allow its next rule
        // changes. Enum values sharing no bit with it are skipped. For two combined factions, both
        // must pass.
        System.Array factionValues = System.Enum.GetValues(typeof(CreatureType));
        for (int i = 0; i < factionValues.Length; i++)
        {
            CreatureType creatureType = (CreatureType)factionValues.GetValue(i);
            if ((m_faction.value & creatureType) != CreatureType.None)
            {
                if (!factionRules.CanApplyNextRuleChanges(creatureType))
                {
                    return false;
                }
            }
        }

        return true;
    }
}
