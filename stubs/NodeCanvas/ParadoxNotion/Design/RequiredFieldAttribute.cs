// Stand-in for ParadoxNotion.Design.RequiredFieldAttribute (NodeCanvas library): marks a task field
// that must be set; Task.Validate reports it when it is not.
using System;

namespace ParadoxNotion.Design
{
    [AttributeUsage(AttributeTargets.Field)]
    public class RequiredFieldAttribute : Attribute
    {
    }
}
