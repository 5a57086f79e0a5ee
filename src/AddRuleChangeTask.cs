/*
 * Action that resolves the agent's RuleChangeLink and, when that yields a RuleChange, equips it
 * through PlayerRuleChanges before ending.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;


[Category("Rule Changes")]
[Name("Add Rule Change")]
public class AddRuleChangeTask : ActionTask<RuleChangeLink>
{
    // Properties

    private RuleChange RuleChange
    {
        // Null when no link is assigned or the link resolves to nothing; in both cases OnExecute
        // skips equipping.
        get
        {
            RuleChangeLink ruleChangeLink = agentObject;
            if (ruleChangeLink != null)
                return ruleChangeLink.Resolve();

            return null;
        }
    }

    // Task overrides

    protected override string info => "Add " + agentInfo + " Rule Change";

    protected override void OnExecute()
    {
        base.OnExecute();

        RuleChange ruleChange = RuleChange;
        if (ruleChange != null)
            PlayerRuleChanges.Equip(ruleChange);

        EndAction();
    }
}
