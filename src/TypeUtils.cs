/*
 * Reflection helpers that find concrete subtypes, fields across a class hierarchy and field
 * attributes, plus a dictionary copy that clones each value.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class TypeUtils : MonoBehaviour
{
    public static List<Type> GetAllAssignableTypes(Type a_type)
    {
        List<Type> result = new List<Type>();

        // Only a_type's own assembly is searched. a_type itself is included when it is concrete,
        // and interfaces are excluded because they count as abstract.
        Type[] types = a_type.Assembly.GetTypes();
        foreach (Type type in types)
        {
            if ((a_type.IsAssignableFrom(type) == true)
                && (type.IsAbstract == false))
            {
                result.Add(type);
            }
        }

        return result;
    }

    public static Dictionary<TKey, TValue> DeepCloneDictionary<TKey, TValue>(Dictionary<TKey, TValue> a_original, System.Func<TValue, TValue> a_cloneValue)
    {
        // Keys are reused as they are, and the new dictionary uses the default comparer.
        Dictionary<TKey, TValue> clonedDictionary = new Dictionary<TKey, TValue>();
        foreach (var entry in a_original)
        {
            clonedDictionary.Add(entry.Key, a_cloneValue.Invoke(entry.Value));
        }
        return clonedDictionary;
    }

    public static FieldInfo GetFieldRecursive(Type a_type, string a_fieldName)
    {
        // DeclaredOnly limits each lookup to one level, so private fields of base classes are
        // found by walking BaseType. The most derived match wins.
        FieldInfo fieldInfo = a_type.GetField(a_fieldName, BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic);
        if (fieldInfo != null)
        {
            return fieldInfo;
        }

        if (a_type.BaseType == null)
        {
            return null;
        }

        return GetFieldRecursive(a_type.BaseType, a_fieldName);
    }

    public static T GetAttribute<T>(FieldInfo a_fieldInfo) where T : Attribute
    {
        // Inherited attributes are not considered, and the first attribute assignable to T is
        // returned.
        var attributes = a_fieldInfo.GetCustomAttributes(false);
        
        foreach (object attribute in attributes)
        {
            T found = attribute as T;
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }
}
