/*
 * Base for int-setting tasks. It holds two operations and two operand parameters, builds the
 * editor summary from them and computes a new value in Operate. Subclasses supply the value's name
 * and call OnSetComplete to finish.
 */
using ParadoxNotion;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// Abstract task to modify an modifiable integer.
/// </summary>
public abstract class SetIntTaskTemplate : ActionTask
{
    public OperationMethod Operation;
    public BBParameter<int> valueB;
    public BBParameter<int> valueC;
    public OperationMethod SecondOperation = OperationMethod.Add;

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
                // Adding or subtracting a literal zero is hidden from the summary. A
                // blackboard-bound valueC is always shown, because its runtime value is not known
                // here.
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
        // valueB and valueC are combined first, and that result is then applied to the current
        // value. The task therefore computes a Operation (b SecondOperation c), not (a Operation
        // b) SecondOperation c.
        var secondary = OperationTools.Operate((int)valueB, (int)valueC, SecondOperation);
        return OperationTools.Operate(a_value, secondary, Operation);
    }

    protected void OnSetComplete()
    {
        EndAction(true);
    }
}
