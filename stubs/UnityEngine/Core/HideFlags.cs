// Stand-in for UnityEngine.HideFlags (Unity engine): kept on the object; nothing is saved or shown.
using System;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        DontSave = 52,
        HideAndDontSave = 61,
    }
}
