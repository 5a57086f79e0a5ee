// Stand-in for ParadoxNotion.Design.DescriptionAttribute (NodeCanvas library): an editor description,
// kept as a plain attribute.
using System;

namespace ParadoxNotion.Design
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DescriptionAttribute : Attribute
    {
        public readonly string description;

        public DescriptionAttribute(string description)
        {
            this.description = description;
        }
    }
}
