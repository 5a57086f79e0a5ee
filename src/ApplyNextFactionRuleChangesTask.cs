/*
 * Action that reads the blackboard CreatureType as flags and asks FactionRuleChanges to apply the
 * next rule changes for each overlapping enum member.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;


[Category("Rule Changes")]
[Name("Apply Next Faction Rule Change")]
public class ApplyNextFactionRuleChangesTask : ActionTask
{
    [SerializeField, HideInInspector]
    public BBParameter<CreatureType> m_faction = new BBParameter<CreatureType>();

    protected override string info => "Apply next faction rule changes for " + m_faction;

    protected override void OnExecute()
    {
        FactionRuleChanges ruleChanges = FactionRuleChanges.Instance;
        if (ruleChanges != null)
        {
            System.Array factions = System.Enum.GetValues(typeof(CreatureType));
            for (int i = 0; i < factions.Length; i++)
            {
                CreatureType faction = (CreatureType)factions.GetValue(i);
                // Each defined value is tested by bitwise overlap, so a combined value calls
                // ApplyNextRuleChanges once per overlapping member, and a member equal to 0 never
                // matches.
                if ((m_faction.value & faction) != 0)
                    ruleChanges.ApplyNextRuleChanges(faction);
            }
        }

        EndAction();
    }
}
