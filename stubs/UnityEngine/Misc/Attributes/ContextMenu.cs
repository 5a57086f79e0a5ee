// Stand-in for UnityEngine.ContextMenu (Unity engine): puts a method in the inspector's context
// menu of its component. There is no inspector; it only marks the method.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public readonly string menuItem;

        public ContextMenu(string itemName)
        {
            menuItem = itemName;
        }
    }
}
