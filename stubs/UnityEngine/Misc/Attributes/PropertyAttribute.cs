// Stand-in for UnityEngine.PropertyAttribute (Unity engine): the base of the attributes that change
// how a serialized field shows in the inspector. There is no inspector; it only marks the field.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute
    {
        protected PropertyAttribute()
        {
        }
    }
}
