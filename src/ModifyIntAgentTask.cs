/*
 * Reads the IntAgent's value, combines it with the integer m_modifier as m_operation selects, and
 * writes the result back, with no rounding step. With no agent present it changes nothing, and it
 * ends with success either way.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Modify Int Agent")]
[Category("Modifiers")]
// Sets value of the agent if it exists in NodeCanvas context or BB
public class ModifyIntAgentTask : ModifyNumberAgentTask<IntAgent>
{
    [BlackboardOnly]
    public Operation m_operation;
    
    [BlackboardOnly]
    public BBParameter<int> m_modifier = new BBParameter<int>();

    protected override void OnExecute()
    {
        if ((agentObject != null))
        {
            agentObject.Set(this.Modify(this.agentObject));
        }

        EndAction(true);
    }

    private int Modify(IntAgent a_agent)
    {
        int value = a_agent.Get();
        int modifier = this.m_modifier.value;
        
        // Because the modifier is an int, the ratio operations step in whole multiples. With value
        // 10, modifier 2 makes AddRatio 30 and SubtractRatio -10, while modifier 0 leaves either
        // one at 10. Min and Max with modifier 2 give 2 and 10.
        switch (this.m_operation)
        {
            case Operation.Set:
                value = (int)this.m_modifier;
                break;

            case Operation.Multiply:
                value = value * (int)this.m_modifier;
                break;

            case Operation.Add:
                value = value + modifier;
                break;

            case Operation.Subtract:
                value = value - modifier;
                break;

            case Operation.Min:
                value = Mathf.Min(value, modifier);
                break;

            case Operation.Max:
                value = Mathf.Max(value, modifier);
                break;

            case Operation.AddRatio:
                value = value + (value * modifier);
                break;

            case Operation.SubtractRatio:
                value = value - (value * modifier);
                break;

            // Unknown operations throw NotSupportedException and the agent is not written.
            default:
                throw new System.NotSupportedException();
        }

        return value;
    }
}
