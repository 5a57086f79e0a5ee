// Stand-in for NodeCanvas.Framework.BBParameter<T> (NodeCanvas library, the game's version, which
// converts to and from T implicitly): reads and writes the named blackboard variable, converting its
// value to T, or its own value when it names none. Writing a name that no blackboard holds yet adds
// the variable to the parameter's blackboard.
using System;
using NodeCanvas.Framework.Internal;
using UnityEngine;

namespace NodeCanvas.Framework
{
    [Serializable]
    public class BBParameter<T> : BBParameter
    {
        [SerializeField]
        private T _value;

        public BBParameter()
        {
        }

        public BBParameter(T value)
        {
            _value = value;
        }

        public new T value
        {
            get
            {
                Variable variable = ResolveVariable();
                if (variable == null)
                {
                    return _value;
                }
                Variable<T> typed = variable as Variable<T>;
                if (typed != null)
                {
                    return typed.value;
                }
                return (T)ValueConverter.Convert(variable.objectValue, typeof(T));
            }
            set
            {
                Variable variable = ResolveVariable();
                if (variable == null && useBlackboard)
                {
                    variable = PromoteToVariable(typeof(T));
                }
                if (variable == null)
                {
                    _value = value;
                    return;
                }
                Variable<T> typed = variable as Variable<T>;
                if (typed != null)
                {
                    typed.value = value;
                }
                else
                {
                    variable.objectValue = value;
                }
            }
        }

        protected override object objectValue
        {
            get { return value; }
            set { this.value = (T)ValueConverter.Convert(value, typeof(T)); }
        }

        public static implicit operator T(BBParameter<T> a_parameter)
        {
            return ReferenceEquals(a_parameter, null) ? default(T) : a_parameter.value;
        }

        public static implicit operator BBParameter<T>(T a_value)
        {
            return new BBParameter<T>(a_value);
        }
    }
}
