/*
 * Base for tasks that change a modifiable float. It holds which part to target, two operations and
 * two float operands. It builds the editor summary and computes the new value in Operate;
 * subclasses name the value, apply the result and call OnSetComplete.
 */
using ParadoxNotion;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// Abstract task to modify a modifiable float
/// </summary>
public abstract class SetModifiableFloatTaskTemplate : ActionTask
{
    public ModifiableType Modifiable;
    public OperationMethod Operation;
    public BBParameter<float> valueB;
    public BBParameter<float> valueC;
    public OperationMethod SecondOperation = OperationMethod.Add;

    /// <summary>
    /// Selects which component of the modifiable value the subclass reads and writes.
    /// </summary>
    public enum ModifiableType
    {
        Base,
        Offset,
        Multiplier,
    }

    public abstract string ValueAString
    {
        get;
    }

    protected override string info
    {
        get
        {
            var inner = ValueAString + OperationTools.GetOperationEqualsString(Operation) + valueB;
            if (SecondOperation == OperationMethod.Add || SecondOperation == OperationMethod.Subtract)
            {
                // Adding or subtracting a literal zero is left out of the summary. A
                // blackboard-bound valueC is always shown, because its value is only known at
                // runtime.
                if (!valueC.useBlackboard && (float)valueC == 0)
                {
                    return inner;
                }
            }
            return inner + OperationTools.GetOperationString(SecondOperation) + valueC;
        }
    }

    protected float Operate(float a_value)
    {
        // The secondary term valueB SecondOperation valueC is computed first, then combined with
        // a_value through Operation.
        var secondary = OperationTools.Operate((float)valueB, (float)valueC, SecondOperation);
        return OperationTools.Operate(a_value, secondary, Operation);
    }

    protected void OnSetComplete()
    {
        EndAction(true);
    }
}
