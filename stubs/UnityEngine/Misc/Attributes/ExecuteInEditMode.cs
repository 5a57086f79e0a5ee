// Stand-in for UnityEngine.ExecuteInEditMode (Unity engine): lets a script run in the editor
// outside play mode. There is no editor; it only marks the class.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
