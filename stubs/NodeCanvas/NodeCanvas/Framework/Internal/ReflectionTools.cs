// Part of the NodeCanvas stand-in (NodeCanvas library): the field lookups that binding parameters,
// finding nested tasks and JSON serialization share.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace NodeCanvas.Framework.Internal
{
    internal static class ReflectionTools
    {
        private const BindingFlags k_instanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<Type, FieldInfo[]> s_allFields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> s_serializedFields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// Every instance field of a_type and its bases, most derived first, leaving out the fields
        /// of the engine's own classes.
        /// </summary>
        public static FieldInfo[] GetAllFields(Type a_type)
        {
            FieldInfo[] result;
            lock (s_allFields)
            {
                if (s_allFields.TryGetValue(a_type, out result))
                {
                    return result;
                }
            }
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type type = a_type; type != null && type != typeof(object); type = type.BaseType)
            {
                if (type.Namespace != null && type.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal))
                {
                    continue;
                }
                fields.AddRange(type.GetFields(k_instanceFields));
            }
            result = fields.ToArray();
            lock (s_allFields)
            {
                s_allFields[a_type] = result;
            }
            return result;
        }

        /// <summary>
        /// The fields the engine would serialize: public ones and [SerializeField] ones, neither
        /// [NonSerialized] nor read-only nor delegates.
        /// </summary>
        public static FieldInfo[] GetSerializedFields(Type a_type)
        {
            FieldInfo[] result;
            lock (s_serializedFields)
            {
                if (s_serializedFields.TryGetValue(a_type, out result))
                {
                    return result;
                }
            }
            List<FieldInfo> fields = new List<FieldInfo>();
            foreach (FieldInfo field in GetAllFields(a_type))
            {
                if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(field.FieldType))
                {
                    continue;
                }
                if (field.IsPublic || field.IsDefined(typeof(SerializeField), true))
                {
                    fields.Add(field);
                }
            }
            result = fields.ToArray();
            lock (s_serializedFields)
            {
                s_serializedFields[a_type] = result;
            }
            return result;
        }

        /// <summary>
        /// The values of a_target's fields of type T, and the T items of its list and array fields;
        /// only of its serialized fields when a_serializedOnly is set.
        /// </summary>
        public static IEnumerable<T> GetFieldValues<T>(object a_target, bool a_serializedOnly) where T : class
        {
            if (a_target == null)
            {
                yield break;
            }
            Type type = a_target.GetType();
            foreach (FieldInfo field in a_serializedOnly ? GetSerializedFields(type) : GetAllFields(type))
            {
                if (typeof(T).IsAssignableFrom(field.FieldType))
                {
                    T value = field.GetValue(a_target) as T;
                    if (value != null)
                    {
                        yield return value;
                    }
                }
                else if (typeof(IEnumerable).IsAssignableFrom(field.FieldType) && field.FieldType != typeof(string) && IsCollectionOf<T>(field.FieldType))
                {
                    IEnumerable items = field.GetValue(a_target) as IEnumerable;
                    if (items == null)
                    {
                        continue;
                    }
                    foreach (object item in items)
                    {
                        T value = item as T;
                        if (value != null)
                        {
                            yield return value;
                        }
                    }
                }
            }
        }

        private static bool IsCollectionOf<T>(Type a_collectionType)
        {
            if (a_collectionType.IsArray)
            {
                return typeof(T).IsAssignableFrom(a_collectionType.GetElementType());
            }
            foreach (Type face in a_collectionType.GetInterfaces())
            {
                if (face.IsGenericType && face.GetGenericTypeDefinition() == typeof(IEnumerable<>) && typeof(T).IsAssignableFrom(face.GetGenericArguments()[0]))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
