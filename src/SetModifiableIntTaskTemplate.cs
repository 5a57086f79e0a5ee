/*
 * Base for tasks that change a modifiable int. It holds which part to target, two operations and
 * two int operands. It builds the editor summary and computes the new value in Operate; subclasses
 * name the value, apply the result and call OnSetComplete.
 */
using ParadoxNotion;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// Abstract task to modify a modifiable int
/// </summary>
public abstract class SetModifiableIntTaskTemplate : ActionTask
{
    public ModifiableType Modifiable;
    public OperationMethod Operation;
    public BBParameter<int> valueB;
    public BBParameter<int> valueC;
    public OperationMethod SecondOperation = OperationMethod.Add;

    /// <summary>
    /// This enum is declared separately from the float template's enum of the same name, so the two
    /// are different types.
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
                if (!valueC.useBlackboard && (int)valueC == 0)
                {
                    return inner;
                }
            }
            return inner + OperationTools.GetOperationString(SecondOperation) + valueC;
        }
    }

    protected int Operate(int a_value)
    {
        // The secondary term valueB SecondOperation valueC is computed first, then combined with
        // a_value through Operation.
        var secondary = OperationTools.Operate((int)valueB, (int)valueC, SecondOperation);
        return OperationTools.Operate(a_value, secondary, Operation);
    }

    protected void OnSetComplete()
    {
        EndAction(true);
    }
}
