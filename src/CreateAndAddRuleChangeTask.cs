/*
 * Action whose agent is a RuleChangeLink. It resolves the link to a prefab, creates a RuleChange
 * from it, equips the new instance through PlayerRuleChanges, and stores a link to that instance
 * in m_target.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

/// <summary>
/// Creates a new RuleChange from the prefab and puts it in an equipped slot
/// </summary>
[Category("Rule Changes")]
[Name("Create and Add Rule Change")]
public class CreateAndAddRuleChangeTask : ActionTask<RuleChangeLink>
{
    #region Serialized
    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    public BBParameter<RuleChangeLink> m_target = new BBParameter<RuleChangeLink>();
    #endregion

    /// <summary>
    /// Returns null when there is no agent link. Otherwise it returns whatever the link resolves
    /// to.
    /// </summary>
    RuleChange RuleChangePrefab
    {
        get
        {
            RuleChangeLink rcLink = agentObject;
            if (rcLink != null)
            {
                return rcLink.Resolve();
            }
            return null;
        }
    }

    #region ActionTask implementation
    protected override string info
    {
        get { return "Add " + agentInfo + " Rule Change\n(Create from Prefab)\nStore in " + m_target; }
    }

    protected override void OnExecute()
    {
        base.OnExecute();

        RuleChange rc = null;
        RuleChange prefab = RuleChangePrefab;
        if (prefab != null)
        {
            rc = RuleChange.Create(prefab, null);
            PlayerRuleChanges.Equip(rc);
        }

        // m_target is overwritten even when no prefab resolves. In that case it receives a link
        // built from null instead of keeping its earlier value.
        m_target.value = new RuleChangeLink(rc);
        EndAction();
    }
    #endregion
}
