// Stand-in for NodeCanvas.Framework.BBParameter (NodeCanvas library): a task or component field that
// either holds its own value or names a blackboard variable (useBlackboard). A name is looked up in
// the parameter's blackboard, then in its nested blackboards; "Blackboard Name/Variable" names a
// variable of that global blackboard.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NodeCanvas.Framework
{
    [Serializable]
    public abstract class BBParameter
    {
        [SerializeField]
        private string _name;

        [NonSerialized]
        private IBlackboard m_bb;

        [NonSerialized]
        private List<IBlackboard> m_nestedBlackboards;

        /// <summary>
        /// The variable name; null when the parameter holds its own value.
        /// </summary>
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public bool useBlackboard
        {
            get { return _name != null; }
            set
            {
                if (!value)
                {
                    _name = null;
                }
                else if (_name == null)
                {
                    _name = string.Empty;
                }
            }
        }

        /// <summary>
        /// True when the parameter is set to read a variable but names none.
        /// </summary>
        public bool isNone
        {
            get { return _name == string.Empty; }
        }

        /// <summary>
        /// True when the current value is null or a destroyed engine object.
        /// </summary>
        public bool isNull
        {
            get
            {
                object current = objectValue;
                if (current == null)
                {
                    return true;
                }
                UnityEngine.Object unityObject = current as UnityEngine.Object;
                return !ReferenceEquals(unityObject, null) && unityObject == null;
            }
        }

        public IBlackboard bb
        {
            get { return m_bb; }
            set { m_bb = value; }
        }

        public object value
        {
            get { return objectValue; }
            set { objectValue = value; }
        }

        protected abstract object objectValue { get; set; }

        /// <summary>
        /// Gives every BBParameter field of a_target (and every one in its list and array fields)
        /// a_blackboard and a_nestedBlackboards to resolve its name in.
        /// </summary>
        public static void SetBBFields(object a_target, IBlackboard a_blackboard, List<IBlackboard> a_nestedBlackboards = null)
        {
            foreach (BBParameter parameter in Internal.ReflectionTools.GetFieldValues<BBParameter>(a_target, false))
            {
                parameter.m_bb = a_blackboard;
                parameter.m_nestedBlackboards = a_nestedBlackboards;
            }
        }

        /// <summary>
        /// The variable the name refers to, or null.
        /// </summary>
        protected Variable ResolveVariable()
        {
            if (string.IsNullOrEmpty(_name))
            {
                return null;
            }
            Variable variable;
            int slash = _name.IndexOf('/');
            if (slash > 0)
            {
                GlobalBlackboard global = GlobalBlackboard.Find(_name.Substring(0, slash));
                if (global != null)
                {
                    return global.GetVariable(_name.Substring(slash + 1), null);
                }
            }
            if (m_bb != null)
            {
                variable = m_bb.GetVariable(_name, null);
                if (variable != null)
                {
                    return variable;
                }
            }
            if (m_nestedBlackboards != null)
            {
                for (int i = 0; i < m_nestedBlackboards.Count; i++)
                {
                    if (m_nestedBlackboards[i] != null)
                    {
                        variable = m_nestedBlackboards[i].GetVariable(_name, null);
                        if (variable != null)
                        {
                            return variable;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Makes the variable a write needs when the name resolves to none: in the parameter's own
        /// blackboard, for a plain (not global) name. Null when there is nowhere to make it.
        /// </summary>
        protected Variable PromoteToVariable(Type a_type)
        {
            if (string.IsNullOrEmpty(_name) || m_bb == null || _name.IndexOf('/') > 0)
            {
                return null;
            }
            return m_bb.AddVariable(_name, a_type);
        }

        public override string ToString()
        {
            if (useBlackboard)
            {
                return isNone ? "NONE" : "$" + _name;
            }
            object current = objectValue;
            return isNull ? "NULL" : current.ToString();
        }
    }
}
