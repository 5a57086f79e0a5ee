// Stand-in for NodeCanvas.Framework.Variable (NodeCanvas library): a named, typed value held by a
// blackboard. A variable bound to a property (BindProperty) reads and writes that property of the
// component of the property's type on the blackboard's GameObject instead of its own value.
using System;
using System.Reflection;
using UnityEngine;

namespace NodeCanvas.Framework
{
    [Serializable]
    public abstract class Variable
    {
        [SerializeField]
        private string _name;

        [SerializeField]
        private string _propertyPath;

        [NonSerialized]
        private PropertyInfo m_property;

        [NonSerialized]
        private Blackboard m_owner;

        public string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public abstract Type varType { get; }

        /// <summary>
        /// The value as an object; a value of another type is converted to varType on writing.
        /// </summary>
        internal abstract object objectValue { get; set; }

        /// <summary>
        /// The value as an object.
        /// </summary>
        public object value
        {
            get { return objectValue; }
        }

        /// <summary>
        /// The blackboard that holds the variable; the target of a property binding is looked up on
        /// its GameObject.
        /// </summary>
        internal Blackboard owner
        {
            get { return m_owner; }
            set { m_owner = value; }
        }

        internal bool isBound
        {
            get { return !string.IsNullOrEmpty(_propertyPath); }
        }

        /// <summary>
        /// From now on the value is a_property of the component of a_property's declaring type on
        /// the blackboard's GameObject.
        /// </summary>
        public void BindProperty(PropertyInfo a_property)
        {
            m_property = a_property;
            _propertyPath = a_property != null ? a_property.DeclaringType.AssemblyQualifiedName + "|" + a_property.Name : null;
        }

        /// <summary>
        /// Reads the bound property into a_result; false when the variable is not bound or the
        /// component is missing, and the variable's own value applies.
        /// </summary>
        protected bool TryGetBound(out object a_result)
        {
            a_result = null;
            object target;
            PropertyInfo property = GetBinding(out target);
            if (property == null || !property.CanRead)
            {
                return false;
            }
            a_result = property.GetValue(target, null);
            return true;
        }

        protected bool TrySetBound(object a_value)
        {
            object target;
            PropertyInfo property = GetBinding(out target);
            if (property == null || !property.CanWrite)
            {
                return false;
            }
            property.SetValue(target, Internal.ValueConverter.Convert(a_value, property.PropertyType), null);
            return true;
        }

        private PropertyInfo GetBinding(out object a_target)
        {
            a_target = null;
            if (!isBound || m_owner == null)
            {
                return null;
            }
            if (m_property == null)
            {
                int split = _propertyPath.LastIndexOf('|');
                Type declaringType = Type.GetType(_propertyPath.Substring(0, split));
                m_property = declaringType != null ? declaringType.GetProperty(_propertyPath.Substring(split + 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
                if (m_property == null)
                {
                    return null;
                }
            }
            Component target = m_owner.GetComponent(m_property.DeclaringType);
            if (target == null)
            {
                return null;
            }
            a_target = target;
            return m_property;
        }

        /// <summary>
        /// Puts back the value the variable was made with.
        /// </summary>
        internal abstract void ResetToDefault();
    }
}
