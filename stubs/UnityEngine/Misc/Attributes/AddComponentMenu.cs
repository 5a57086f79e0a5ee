// Stand-in for UnityEngine.AddComponentMenu (Unity engine): where a component is listed in the
// editor's Add Component menu. There is no editor; it only marks the class.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public readonly string componentMenu;

        public AddComponentMenu(string menuName)
        {
            componentMenu = menuName;
        }
    }
}
