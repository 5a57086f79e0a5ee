// Stand-in for UnityEngine.ScriptableObject (Unity engine): a data object that lives outside any
// scene. CreateInstance makes one of a type; Instantiate copies the serialized fields of one into a
// new one.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }
    }
}
