// Stand-in for NodeCanvas.Framework.BlackboardOnlyAttribute (NodeCanvas library): marks a BBParameter
// that must name a blackboard variable; Task.Validate reports it when it does not.
using System;

namespace NodeCanvas.Framework
{
    [AttributeUsage(AttributeTargets.Field)]
    public class BlackboardOnlyAttribute : Attribute
    {
    }
}
