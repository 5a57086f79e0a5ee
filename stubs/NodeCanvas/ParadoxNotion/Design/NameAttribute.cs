// Stand-in for ParadoxNotion.Design.NameAttribute (NodeCanvas library): the display name of a task
// or node class, or of a field in the editor; Task.name and Node.name read it.
using System;

namespace ParadoxNotion.Design
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
    public class NameAttribute : Attribute
    {
        public readonly string name;

        public NameAttribute(string name)
        {
            this.name = name;
        }
    }
}
