// Part of the NodeCanvas stand-in (NodeCanvas library): turns a stored value or an agent's object
// into the type a variable, parameter or typed task asks for.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace NodeCanvas.Framework.Internal
{
    internal static class ValueConverter
    {
        /// <summary>
        /// In order: the value itself when it already is a_type; the component (or one on the same
        /// GameObject) that a component, GameObject or link stands for; a number or enum converted;
        /// an a_type built with its constructor that takes the value (a link made from the object it
        /// links to). Otherwise null, or the default of a value type.
        /// </summary>
        public static object Convert(object a_value, Type a_type)
        {
            if (a_value == null)
            {
                return DefaultOf(a_type);
            }
            if (a_type.IsInstanceOfType(a_value))
            {
                return a_value;
            }

            Component component = Agent.Make(a_value).Component;
            if (component != null)
            {
                if (a_type.IsInstanceOfType(component))
                {
                    return component;
                }
                if (a_type.IsInterface || typeof(Component).IsAssignableFrom(a_type))
                {
                    Component found = component.GetComponent(a_type);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }

            if (a_value is IConvertible && (a_type.IsPrimitive || a_type.IsEnum || a_type == typeof(string) || a_type == typeof(decimal)))
            {
                try
                {
                    if (a_type.IsEnum)
                    {
                        string text = a_value as string;
                        return text != null ? Enum.Parse(a_type, text) : Enum.ToObject(a_type, a_value);
                    }
                    return System.Convert.ChangeType(a_value, a_type, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    return DefaultOf(a_type);
                }
            }

            ConstructorInfo constructor = a_type.GetConstructor(new Type[] { a_value.GetType() });
            if (constructor != null && !a_type.IsAbstract)
            {
                return constructor.Invoke(new object[] { a_value });
            }
            return DefaultOf(a_type);
        }

        public static object DefaultOf(Type a_type)
        {
            return a_type.IsValueType ? Activator.CreateInstance(a_type) : null;
        }
    }
}
