/*
 * Unequips a rule change identified through its prefab link. It resolves the link, then looks up
 * the equipped rule change with the same AssetId in the player's rule-change data. That equipped
 * instance, rather than the prefab itself, is passed to Unequip. The action ends immediately
 * whether or not anything was found.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Rule Changes")]
[Name("Remove Rule Change From Prefab")]
public class RemoveRuleChangeFromPrefabTask : ActionTask<RuleChangeLink>
{
    /// <summary>
    /// Null when the agent link is null, otherwise whatever Resolve returns.
    /// </summary>
    private RuleChange RuleChangePrefab
    {
        get
        {
            RuleChangeLink link = agentObject;
            if(link != null)
            {
                return link.Resolve();
            }
            else
            {
                return null;
            }
        }
    }

    protected override string info
    {
        get
        {
            return "Remove " + agentInfo + " Rule Change\n(Found from Prefab)";
        }
    }

    protected override void OnExecute()
    {
        base.OnExecute();
        RuleChange ruleChange = RuleChangePrefab;
        if (ruleChange != null)
        {
            // Matching is by AssetId, so the equipped instance is found even though the link
            // points at the prefab.
            RuleChange equippedChange = RuleChanges.GetEquippedRuleChangeById(Player.Instance.RuleChangesData, ruleChange.AssetId);
            PlayerRuleChanges.Unequip(equippedChange);
        }
        EndAction();
    }
}
