using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The engine's scene loader, for the objects the start builds in code: a scene's objects are made
/// inactive, their serialized fields are set (private [SerializeField] ones by reflection, and
/// every one left unset gets the empty value the engine gives it: an empty array, list or string, a
/// new serializable class), and only then are the scene's roots activated, so Awake and OnEnable
/// see the fields set. A prefab gets no messages (it lies in no scene); its unset fields are filled
/// the same way.
/// </summary>
public static class SceneLoader
{
    private const BindingFlags k_declaredInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>
    /// How deep the engine goes into serializable classes held by serializable classes.
    /// </summary>
    private const int k_maxDepth = 7;

    private static readonly List<GameObject> s_roots = new List<GameObject>();
    private static readonly List<GameObject> s_prefabs = new List<GameObject>();

    /// <summary>
    /// A root object of the active scene, inactive until Load.
    /// </summary>
    public static GameObject Root(string a_name)
    {
        GameObject root = new GameObject(a_name);
        root.SetActive(false);
        s_roots.Add(root);
        return root;
    }

    /// <summary>
    /// A prefab: an object in no scene, to instantiate.
    /// </summary>
    public static GameObject Prefab(string a_name)
    {
        GameObject prefab = EngineLoop.CreatePrefab(a_name);
        s_prefabs.Add(prefab);
        return prefab;
    }

    public static GameObject Child(GameObject a_parent, string a_name)
    {
        GameObject child = new GameObject(a_name);
        child.transform.SetParent(a_parent.transform, false);
        return child;
    }

    /// <summary>
    /// Adds the component to an object that is not active yet (a root of Root, its children, or a
    /// prefab), so it gets no message before Load.
    /// </summary>
    public static T Add<T>(GameObject a_gameObject) where T : Component
    {
        return a_gameObject.AddComponent<T>();
    }

    /// <summary>
    /// Adds a component of a type known only at run time (the engine stand-in has AddComponent&lt;T&gt;).
    /// </summary>
    public static Component Add(GameObject a_gameObject, Type a_type)
    {
        MethodInfo add = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(a_type);
        return (Component)add.Invoke(a_gameObject, null);
    }

    /// <summary>
    /// An object of its own with the component on it, under a_parent.
    /// </summary>
    public static T Add<T>(GameObject a_parent, string a_name) where T : Component
    {
        return Child(a_parent, a_name).AddComponent<T>();
    }

    /// <summary>
    /// Sets a serialized field as the scene holds it, looking through the base classes.
    /// </summary>
    public static void Set(object a_target, string a_field, object a_value)
    {
        for (Type type = a_target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(a_field, k_declaredInstance);
            if (field != null)
            {
                field.SetValue(a_target, a_value);
                return;
            }
        }
        throw new ArgumentException(a_target.GetType().Name + " has no field " + a_field);
    }

    /// <summary>
    /// Gives the serialized fields left unset, of the scene objects and of the prefabs, their empty
    /// values, then activates the roots made so far, in the order they were made: the scenes are
    /// loaded.
    /// </summary>
    public static void Load()
    {
        foreach (GameObject gameObject in s_prefabs.Concat(s_roots))
        {
            foreach (Component component in gameObject.GetComponentsInChildren<Component>(true))
            {
                FillUnset(component, 0);
            }
        }
        foreach (GameObject root in s_roots)
        {
            root.SetActive(true);
        }
        s_roots.Clear();
        s_prefabs.Clear();
    }

    private static void FillUnset(object a_target, int a_depth)
    {
        for (Type type = a_target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
        {
            if (type.Assembly == typeof(GameObject).Assembly)
            {
                break;
            }
            foreach (FieldInfo field in type.GetFields(k_declaredInstance))
            {
                if (!IsSerialized(field))
                {
                    continue;
                }
                object value = field.GetValue(a_target);
                if (value == null)
                {
                    value = EmptyValue(field.FieldType, a_depth);
                    field.SetValue(a_target, value);
                }
                else if (IsSerializableClass(field.FieldType) && a_depth < k_maxDepth)
                {
                    FillUnset(value, a_depth + 1);
                }
            }
        }
    }

    private static bool IsSerialized(FieldInfo a_field)
    {
        if (a_field.IsInitOnly || a_field.IsDefined(typeof(NonSerializedAttribute), false))
        {
            return false;
        }
        return a_field.IsPublic || a_field.IsDefined(typeof(SerializeField), true);
    }

    private static object EmptyValue(Type a_type, int a_depth)
    {
        if (a_type == typeof(string))
        {
            return string.Empty;
        }
        if (a_type.IsArray && a_type.GetArrayRank() == 1)
        {
            return Array.CreateInstance(a_type.GetElementType(), 0);
        }
        if (a_type.IsGenericType && a_type.GetGenericTypeDefinition() == typeof(List<>))
        {
            return Activator.CreateInstance(a_type);
        }
        if (IsSerializableClass(a_type) && a_depth < k_maxDepth && a_type.GetConstructor(Type.EmptyTypes) != null)
        {
            object value = Activator.CreateInstance(a_type);
            FillUnset(value, a_depth + 1);
            return value;
        }
        return null;
    }

    private static bool IsSerializableClass(Type a_type)
    {
        return a_type.IsClass && !a_type.IsAbstract && !a_type.IsGenericType && a_type.IsDefined(typeof(SerializableAttribute), false)
            && !typeof(UnityEngine.Object).IsAssignableFrom(a_type) && a_type.Namespace != "System" && !typeof(Delegate).IsAssignableFrom(a_type);
    }
}
