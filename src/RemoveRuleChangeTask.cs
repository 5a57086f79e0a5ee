/*
 * Unequips the rule change that the agent link resolves to, passing the resolved object directly
 * to PlayerRuleChanges.Unequip, then ends immediately whether or not a rule change was found.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Rule Changes")]
[Name("Remove Rule Change")]
public class RemoveRuleChangeTask : ActionTask<RuleChangeLink>
{
    /// <summary>
    /// Null when the agent link is null, otherwise whatever Resolve returns.
    /// </summary>
    private RuleChange RuleChange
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
            return "Remove " + agentInfo + " Rule Change";
        }
    }

    protected override void OnExecute()
    {
        base.OnExecute();
        RuleChange ruleChange = RuleChange;
        if (ruleChange != null)
        {
            PlayerRuleChanges.Unequip(ruleChange);
        }
        EndAction();
    }
}
