// Part of the Unity engine stand-in (no engine counterpart): finds and calls the message methods of
// MonoBehaviours by name, as the engine does: instance methods of any visibility, declared on the
// script's class or a base class. An exception thrown by a message is logged, and the caller goes on.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags k_declaredInstance =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_cache =
            new Dictionary<Type, Dictionary<string, MethodInfo>>();

        /// <summary>The method without parameters of that name on the type or its bases, or null.</summary>
        internal static MethodInfo Find(Type a_type, string a_name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!s_cache.TryGetValue(a_type, out byName))
            {
                byName = new Dictionary<string, MethodInfo>();
                s_cache[a_type] = byName;
            }
            MethodInfo method;
            if (!byName.TryGetValue(a_name, out method))
            {
                method = null;
                for (Type t = a_type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(a_name, k_declaredInstance, null, Type.EmptyTypes, null);
                }
                byName[a_name] = method;
            }
            return method;
        }

        /// <summary>Calls the method, logging what it throws; returns what it returns.</summary>
        internal static object Call(object a_target, MethodInfo a_method, object[] a_arguments)
        {
            try
            {
                return a_method.Invoke(a_target, BindingFlags.DoNotWrapExceptions, null, a_arguments, null);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                return null;
            }
        }

        /// <summary>Sends the message (no arguments) to the behaviour if it has it; true if it had.</summary>
        internal static bool Send(MonoBehaviour a_behaviour, string a_name)
        {
            MethodInfo method = Find(a_behaviour.GetType(), a_name);
            if (method == null)
            {
                return false;
            }
            Call(a_behaviour, method, null);
            return true;
        }

        /// <summary>
        /// Calls the named method on every MonoBehaviour of an active object: the one taking one
        /// parameter that accepts the value (when a_hasValue), or else the one taking none.
        /// True if any behaviour had one.
        /// </summary>
        internal static bool SendToObject(GameObject a_gameObject, string a_name, object a_value, bool a_hasValue)
        {
            if (!a_gameObject.activeInHierarchy)
            {
                return false;
            }
            bool received = false;
            foreach (Component component in a_gameObject.m_components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour == null || behaviour.IsDestroyed)
                {
                    continue;
                }
                MethodInfo withValue = a_hasValue ? FindWithOneParameter(behaviour.GetType(), a_name, a_value) : null;
                if (withValue != null)
                {
                    Call(behaviour, withValue, new object[] { a_value });
                    received = true;
                    continue;
                }
                MethodInfo withoutValue = Find(behaviour.GetType(), a_name);
                if (withoutValue != null)
                {
                    Call(behaviour, withoutValue, null);
                    received = true;
                }
            }
            return received;
        }

        /// <summary>Sends the message (no arguments) to the object and its active children, depth first.</summary>
        internal static bool Broadcast(GameObject a_gameObject, string a_name)
        {
            bool received = SendToObject(a_gameObject, a_name, null, false);
            foreach (Transform child in a_gameObject.transform)
            {
                if (Broadcast(child.gameObject, a_name))
                {
                    received = true;
                }
            }
            return received;
        }

        private static MethodInfo FindWithOneParameter(Type a_type, string a_name, object a_value)
        {
            for (Type t = a_type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(k_declaredInstance))
                {
                    if (method.Name != a_name)
                    {
                        continue;
                    }
                    ParameterInfo[] parameters = method.GetParameters();
                    if (parameters.Length != 1)
                    {
                        continue;
                    }
                    Type parameterType = parameters[0].ParameterType;
                    if (a_value == null ? !parameterType.IsValueType : parameterType.IsInstanceOfType(a_value))
                    {
                        return method;
                    }
                }
            }
            return null;
        }
    }
}
