// Stand-in for UnityEngine.Serialization.FormerlySerializedAsAttribute (Unity engine): the name a
// serialized field had before, so that data saved under the old name still loads into it.
using System;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        private readonly string m_oldName;

        public FormerlySerializedAsAttribute(string oldName)
        {
            m_oldName = oldName;
        }

    }
}
