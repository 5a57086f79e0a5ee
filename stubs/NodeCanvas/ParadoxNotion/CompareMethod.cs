// Stand-in for ParadoxNotion.CompareMethod (NodeCanvas library, the game's version): the comparisons
// that OperationTools.GetCompareString names.
namespace ParadoxNotion
{
    public enum CompareMethod
    {
        EqualTo,
        GreaterThan,
        LessThan,
        GreaterThanOrEqualTo,
        LessThanOrEqualTo
    }
}
