/*
 * Base for actions that combine a float with two operands. valueB and valueC are joined by
 * SecondOperation, and Operation applies that result to a derived class's value. Derived classes
 * supply ValueAString for the editor summary, call Operate, and finish with OnSetComplete.
 */
using ParadoxNotion;
using ParadoxNotion.Design;

using NodeCanvas.Framework;

public abstract class SetFloatTaskTemplate : ActionTask
{
    public OperationMethod Operation;
    public OperationMethod SecondOperation = OperationMethod.Add;
    public BBParameter<float> valueB;
    public BBParameter<float> valueC;

    public abstract string ValueAString { get; }

    protected SetFloatTaskTemplate()
    {
    }

    protected override string info
    {
        get
        {
            string retVal = ValueAString + OperationTools.GetOperationEqualsString(Operation) + valueB;

            // Adding or subtracting a constant zero changes nothing, so the second operation is
            // left out of the summary. A blackboard-bound valueC is always shown, since its
            // runtime value is not known here.
            if( SecondOperation == OperationMethod.Add || SecondOperation == OperationMethod.Subtract )
            {
                if( valueC.useBlackboard == false )
                {
                    float valC = (float)valueC;
                    if( valC == 0 )
                    {
                        return retVal;
                    }
                }
            }

            retVal += OperationTools.GetOperationString(SecondOperation) + valueC;

            return retVal;
        }
    }

    protected float Operate( float a_value )
    {
        // Example: SecondOperation Multiply with B 2 and C 3 gives 6; Operation Add with a_value
        // 10 then gives 16. With SecondOperation Add and C zero, this reduces to combining a_value
        // with B alone.
        float secondaryResult = OperationTools.Operate(valueB.value, valueC.value, SecondOperation);
   
        return OperationTools.Operate(a_value, secondaryResult, Operation);
    }

    // This be the last thing called in our derived classes
    protected void OnSetComplete()
    {
        // Ends with success.
        EndAction( true );
    }
}
