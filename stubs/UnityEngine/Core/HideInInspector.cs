// Stand-in for UnityEngine.HideInInspector (Unity engine): an editor attribute; kept as a plain
// attribute.
using System;

namespace UnityEngine
{
    public sealed class HideInInspector : Attribute
    {
    }
}
