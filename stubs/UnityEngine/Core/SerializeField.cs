// Stand-in for UnityEngine.SerializeField (Unity engine): marks a non-public field as serialized, so
// that Instantiate copies it and JsonUtility writes it.
using System;

namespace UnityEngine
{
    public sealed class SerializeField : Attribute
    {
    }
}
