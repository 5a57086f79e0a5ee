// Stand-in for ParadoxNotion.Design.IconAttribute (NodeCanvas library): the editor icon of a node,
// kept as a plain attribute.
using System;

namespace ParadoxNotion.Design
{
    [AttributeUsage(AttributeTargets.Class)]
    public class IconAttribute : Attribute
    {
        public readonly string iconName;

        public IconAttribute(string iconName)
        {
            this.iconName = iconName;
        }
    }
}
