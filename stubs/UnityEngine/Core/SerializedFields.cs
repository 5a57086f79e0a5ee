// Part of the Unity engine stand-in (no engine counterpart): the engine's rules for which fields it
// serializes, which Instantiate (ObjectCloner) and JsonUtility follow. A field is serialized when it
// is an instance field, not readonly, not [NonSerialized], public or [SerializeField], and of a type
// the engine serializes: a primitive, enum or string; a reference to an engine object; an engine
// value type or data class (Vector3, Color, AnimationCurve, ...); a [Serializable] class or struct
// of the project that is neither abstract nor generic; or a one-dimensional array or List<T> of one
// of those. Interfaces, abstract and generic classes, dictionaries, delegates and nested
// collections are not.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        private const BindingFlags k_declaredInstance =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<Type, FieldInfo[]> s_declared = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The serialized fields declared on the type itself (not its bases).</summary>
        internal static FieldInfo[] Declared(Type a_type)
        {
            FieldInfo[] fields;
            if (!s_declared.TryGetValue(a_type, out fields))
            {
                List<FieldInfo> found = new List<FieldInfo>();
                foreach (FieldInfo field in a_type.GetFields(k_declaredInstance))
                {
                    if (IsSerialized(field))
                    {
                        found.Add(field);
                    }
                }
                fields = found.ToArray();
                s_declared[a_type] = fields;
            }
            return fields;
        }

        /// <summary>The serialized fields of the type and its bases, the bases' first.</summary>
        internal static List<FieldInfo> All(Type a_type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = a_type; t != null && t != typeof(object); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            List<FieldInfo> fields = new List<FieldInfo>();
            foreach (Type t in chain)
            {
                fields.AddRange(Declared(t));
            }
            return fields;
        }

        private static bool IsSerialized(FieldInfo a_field)
        {
            if (a_field.IsStatic || a_field.IsInitOnly || a_field.IsLiteral
                || a_field.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (!a_field.IsPublic && !a_field.IsDefined(typeof(SerializeField), true))
            {
                return false;
            }
            return IsSerializableType(a_field.FieldType, true);
        }

        /// <summary>A type whose values the engine serializes (arrays and lists only when a_allowCollection).</summary>
        internal static bool IsSerializableType(Type a_type, bool a_allowCollection)
        {
            if (a_type.IsPrimitive)
            {
                return a_type != typeof(IntPtr) && a_type != typeof(UIntPtr);
            }
            if (a_type.IsEnum || a_type == typeof(string) || typeof(Object).IsAssignableFrom(a_type))
            {
                return true;
            }
            if (a_type.IsArray || IsList(a_type))
            {
                if (!a_allowCollection || (a_type.IsArray && a_type.GetArrayRank() != 1))
                {
                    return false;
                }
                return IsSerializableType(ElementType(a_type), false);
            }
            if (a_type.IsInterface || a_type.IsAbstract || a_type.IsGenericType || a_type.IsPointer
                || typeof(Delegate).IsAssignableFrom(a_type))
            {
                return false;
            }
            if (IsEngineData(a_type))
            {
                return true;
            }
            return a_type.IsDefined(typeof(SerializableAttribute), false) && !IsSystemType(a_type);
        }

        internal static bool IsList(Type a_type)
        {
            return a_type.IsGenericType && a_type.GetGenericTypeDefinition() == typeof(List<>);
        }

        /// <summary>The element type of an array or List&lt;T&gt; type.</summary>
        internal static Type ElementType(Type a_collectionType)
        {
            return a_collectionType.IsArray ? a_collectionType.GetElementType() : a_collectionType.GetGenericArguments()[0];
        }

        /// <summary>
        /// A type of the engine stand-in (namespace UnityEngine...) other than the scripts' base
        /// classes: the engine keeps all of its state, so a copy takes all its fields.
        /// </summary>
        internal static bool IsEngineType(Type a_type)
        {
            string space = a_type.Namespace;
            return a_type.Assembly == typeof(Object).Assembly && space != null
                && (space == "UnityEngine" || space.StartsWith("UnityEngine.", StringComparison.Ordinal))
                && !typeof(MonoBehaviour).IsAssignableFrom(a_type);
        }

        /// <summary>An engine value type or data class that is not an engine object (Vector3, AnimationCurve, ...).</summary>
        internal static bool IsEngineData(Type a_type)
        {
            return IsEngineType(a_type) && !typeof(Object).IsAssignableFrom(a_type);
        }

        private static bool IsSystemType(Type a_type)
        {
            string space = a_type.Namespace;
            return space != null && (space == "System" || space.StartsWith("System.", StringComparison.Ordinal));
        }
    }
}
