using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Modify Float Agent")]
[Category("Modifiers")]
// Sets value of the agent if it exists in NodeCanvas context or BB
public class ModifyFloatAgentTask : ModifyNumberAgentTask<FloatAgent>
{
    [BlackboardOnly]
    public Operation m_operation;

    [BlackboardOnly]
    public Rounding m_rounding;
    
    [BlackboardOnly]
    public BBParameter<float> m_modifier = new BBParameter<float>();

    protected override void OnExecute()
    {
        if ((agentObject != null))
        {
            agentObject.Set(this.Modify(this.agentObject));
        }

        EndAction(true);
    }

    private float Modify(FloatAgent a_agent)
    {
        float value = a_agent.Get();
        float modifier = this.m_modifier.value;
        
        // Worked cases for value 10 and modifier 0.25: Set 0.25, Multiply 2.5, Add 10.25, Subtract
        // 9.75, Min 0.25, Max 10, AddRatio 12.5, SubtractRatio 7.5.
        switch (this.m_operation)
        {
            case Operation.Set:
                value = (float)this.m_modifier;
                break;

            case Operation.Multiply:
                value = value * (float)this.m_modifier;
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

            // Any enum value outside the listed operations throws instead of leaving the value
            // unchanged.
            default:
                throw new System.NotSupportedException();
        }
        
        // Rounding runs after every operation. An AddRatio result of 12.5 becomes 12 with Floor,
        // 13 with Ceiling, and 12 with Round, because Mathf.Round returns the even number for
        // halves.
        return this.Round(value);
    }

    /// <summary>
    /// Maps the Rounding choice to Mathf; unlisted values throw NotSupportedException.
    /// </summary>
    private float Round(float a_value)
    {
        switch (this.m_rounding)
        {
            case Rounding.None:
                return a_value;

            case Rounding.Floor:
                return Mathf.Floor(a_value);

            case Rounding.Ceiling:
                return Mathf.Ceil(a_value);

            case Rounding.Round:
                return Mathf.Round(a_value);

            default:
                throw new System.NotSupportedException();
        }
    }
}
