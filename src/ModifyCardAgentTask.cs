/*
 * Stores the card resolved from m_card in the targeted CardAgent component when one is present,
 * then ends with success whether or not it was found.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Modify Card Agent")]
[Category("Modifiers")]
public class ModifyCardAgentTask : ModifyValueTypeAgentTask<CardAgent>
{
    [BlackboardOnly]
    public BBParameter<CardLink> m_card = new BBParameter<CardLink>();

    protected override void OnExecute()
    {
        if ((agentObject != null))
        {
            agentObject.Set(m_card.value.Resolve());
        }

        EndAction(true);
    }
}
