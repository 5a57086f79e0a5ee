using System.Text;
using UnityEngine;

/// <summary>
/// Names for log messages.
/// </summary>
public static class DebugUtils
{
    /// <summary>
    /// The object's place in the hierarchy, "root/child/object".
    /// </summary>
    public static string GetGameObjectPathAndName(this GameObject a_gameObject)
    {
        StringBuilder path = new StringBuilder(a_gameObject.name);
        for (Transform parent = a_gameObject.transform.parent; parent != null; parent = parent.parent)
        {
            path.Insert(0, parent.name + "/");
        }
        return path.ToString();
    }

    /// <summary>
    /// The path of a_gameObject followed by the name of the object it is reported for, e.g.
    /// "root/card (Snare)".
    /// </summary>
    public static string GetGameObjectPathAndName(GameObject a_gameObject, Object a_context)
    {
        return GetGameObjectPathAndName(a_gameObject) + " (" + a_context.name + ")";
    }
}
