// Stand-in for NodeCanvas.Framework.Variable<T> (NodeCanvas library): a blackboard variable of type
// T. ResetToDefault puts back the default value that its serialized data holds (else default(T)).
using System;
using NodeCanvas.Framework.Internal;
using ParadoxNotion.Serialization;
using UnityEngine;

namespace NodeCanvas.Framework
{
    [Serializable]
    public class Variable<T> : Variable
    {
        [SerializeField]
        private T _value;

        [SerializeField]
        private string _defaultValue;

        public Variable()
        {
        }

        public override Type varType
        {
            get { return typeof(T); }
        }

        public T value
        {
            get
            {
                object bound;
                if (TryGetBound(out bound))
                {
                    return (T)ValueConverter.Convert(bound, typeof(T));
                }
                return _value;
            }
            set
            {
                if (!TrySetBound(value))
                {
                    _value = value;
                }
            }
        }

        internal override object objectValue
        {
            get { return value; }
            set { this.value = (T)ValueConverter.Convert(value, typeof(T)); }
        }

        internal override void ResetToDefault()
        {
            value = _defaultValue != null ? JSONSerializer.Deserialize<T>(_defaultValue) : default(T);
        }
    }
}
