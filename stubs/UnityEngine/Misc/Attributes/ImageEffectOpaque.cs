// Stand-in for UnityEngine.ImageEffectOpaque (Unity engine): marks an image effect's
// OnRenderImage to run before transparent geometry. Nothing is rendered; it only marks the method.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ImageEffectOpaque : Attribute
    {
    }
}
