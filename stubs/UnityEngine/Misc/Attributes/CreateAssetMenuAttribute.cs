// Stand-in for UnityEngine.CreateAssetMenuAttribute (Unity engine): lists a ScriptableObject in the
// editor's Create menu, with its default file name and menu place. There is no editor; it only
// marks the class.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }

        public string fileName { get; set; }

        public int order { get; set; }
    }
}
