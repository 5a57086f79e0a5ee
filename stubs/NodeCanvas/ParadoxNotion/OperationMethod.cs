// Stand-in for ParadoxNotion.OperationMethod (NodeCanvas library): the arithmetic operations that
// OperationTools.Operate applies. Set is the default (first) value a field of this type holds.
namespace ParadoxNotion
{
    public enum OperationMethod
    {
        Set,
        Add,
        Subtract,
        Multiply,
        Divide
    }
}
