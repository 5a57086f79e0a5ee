using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers for the object hierarchy: creating copies under a parent, finding components above and
/// below a transform, and setting layers through a hierarchy.
/// </summary>
public static class ObjectUtils
{
    /// <summary>
    /// Destroys a_object at the end of the frame while the game runs, and at once outside play
    /// (in the tools), where a deferred destroy never comes.
    /// </summary>
    public static void Destroy(Object a_object)
    {
        if (Application.isPlaying)
        {
            Object.Destroy(a_object);
        }
        else
        {
            Object.DestroyImmediate(a_object);
        }
    }

    /// <summary>
    /// A copy of a_prefab under a_parent, keeping the prefab's local position, rotation and scale.
    /// </summary>
    public static T Instantiate<T>(T a_prefab, Transform a_parent) where T : Object
    {
        return Object.Instantiate(a_prefab, a_parent, false);
    }

    /// <summary>
    /// As Instantiate(a_prefab, a_parent); with a_setLayer the whole copy takes the parent's layer.
    /// </summary>
    public static T Instantiate<T>(T a_prefab, Transform a_parent, bool a_setLayer) where T : Object
    {
        T instance = Instantiate(a_prefab, a_parent);
        if (a_setLayer)
        {
            SetLayerRecursively(GetGameObject(instance), a_parent.gameObject.layer);
        }
        return instance;
    }

    /// <summary>
    /// A copy of a_prefab under a_parent, placed at a world position and rotation; with a_setLayer
    /// the whole copy takes the parent's layer.
    /// </summary>
    public static T Instantiate<T>(T a_prefab, Transform a_parent, Vector3 a_position, Quaternion a_rotation, bool a_setLayer) where T : Object
    {
        T instance = Instantiate(a_prefab, a_parent, a_setLayer);
        GetGameObject(instance).transform.SetPositionAndRotation(a_position, a_rotation);
        return instance;
    }

    /// <summary>
    /// The first T on a_transform or on one of its parents, nearest first; null when there is none
    /// or a_transform is null.
    /// </summary>
    public static T GetParent<T>(this Transform a_transform) where T : class
    {
        for (Transform current = a_transform; current != null; current = current.parent)
        {
            T component = current.GetComponent<T>();
            if (component != null)
            {
                return component;
            }
        }
        return null;
    }

    /// <summary>
    /// True when a_parent is a_child or one of its parents.
    /// </summary>
    public static bool HasParent(Transform a_parent, Transform a_child)
    {
        for (Transform current = a_child; current != null; current = current.parent)
        {
            if (current == a_parent)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The T of each direct child of a_transform that has one, in child order.
    /// </summary>
    public static IEnumerable<T> GetChildren<T>(this Transform a_transform) where T : class
    {
        for (int i = 0; i < a_transform.childCount; i++)
        {
            T component = a_transform.GetChild(i).GetComponent<T>();
            if (component != null)
            {
                yield return component;
            }
        }
    }

    /// <summary>
    /// Every T below a_transform, at any depth, and on a_transform itself, parents before their
    /// children.
    /// </summary>
    public static IEnumerable<T> GetChildrenRecursive<T>(Transform a_transform) where T : class
    {
        foreach (T component in a_transform.GetComponents<T>())
        {
            yield return component;
        }

        for (int i = 0; i < a_transform.childCount; i++)
        {
            foreach (T component in GetChildrenRecursive<T>(a_transform.GetChild(i)))
            {
                yield return component;
            }
        }
    }

    /// <summary>
    /// Puts a_child under a_parent, keeping its local position, rotation and scale.
    /// </summary>
    public static void SetParent(Component a_child, Transform a_parent)
    {
        a_child.transform.SetParent(a_parent, false);
    }

    public static void SetLayerRecursively(GameObject a_gameObject, int a_layer)
    {
        SetLayerRecursively(a_gameObject, 0, a_layer);
    }

    /// <summary>
    /// Gives a_gameObject and everything below it a_layer, except the objects on a layer of
    /// a_keepLayerMask, which keep theirs.
    /// </summary>
    public static void SetLayerRecursively(GameObject a_gameObject, int a_keepLayerMask, int a_layer)
    {
        if ((a_keepLayerMask & (1 << a_gameObject.layer)) == 0)
        {
            a_gameObject.layer = a_layer;
        }

        Transform transform = a_gameObject.transform;
        for (int i = 0; i < transform.childCount; i++)
        {
            SetLayerRecursively(transform.GetChild(i).gameObject, a_keepLayerMask, a_layer);
        }
    }

    private static GameObject GetGameObject(Object a_object)
    {
        GameObject gameObject = a_object as GameObject;
        if (gameObject != null)
        {
            return gameObject;
        }
        return ((Component)a_object).gameObject;
    }
}
