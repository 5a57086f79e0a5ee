// Stand-in for ParadoxNotion.Design.CategoryAttribute (NodeCanvas library): an editor menu category,
// kept as a plain attribute.
using System;

namespace ParadoxNotion.Design
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CategoryAttribute : Attribute
    {
        public readonly string category;

        public CategoryAttribute(string category)
        {
            this.category = category;
        }
    }
}
