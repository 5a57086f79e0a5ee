// Stand-in for NodeCanvas.Framework.Blackboard (NodeCanvas library, the game's version): a component
// holding named, typed variables. Save and Load turn the variables' values into JSON text and back;
// ResetToDefault puts back the variables' default values. The engine serializes the
// variables as JSON text, so a copy made by Instantiate gets copies of them.
using System;
using System.Collections.Generic;
using ParadoxNotion.Serialization;
using UnityEngine;

namespace NodeCanvas.Framework
{
    public class Blackboard : MonoBehaviour, IBlackboard, ISerializationCallbackReceiver
    {
        [SerializeField]
        private string _serializedVariables;

        [NonSerialized]
        private List<Variable> m_variables = new List<Variable>();

        /// <summary>
        /// The variables by name.
        /// </summary>
        public Dictionary<string, Variable> variables
        {
            get
            {
                Dictionary<string, Variable> result = new Dictionary<string, Variable>();
                for (int i = 0; i < m_variables.Count; i++)
                {
                    if (m_variables[i] != null)
                    {
                        m_variables[i].owner = this;
                        result[m_variables[i].name] = m_variables[i];
                    }
                }
                return result;
            }
        }

        public Variable GetVariable(string a_name, Type a_type)
        {
            for (int i = 0; i < m_variables.Count; i++)
            {
                Variable variable = m_variables[i];
                if (variable != null && variable.name == a_name)
                {
                    variable.owner = this;
                    if (a_type == null || a_type.IsAssignableFrom(variable.varType) || variable.varType.IsAssignableFrom(a_type))
                    {
                        return variable;
                    }
                    return null;
                }
            }
            return null;
        }

        public Variable AddVariable(string a_name, Type a_type)
        {
            RemoveVariable(a_name);
            Variable variable = (Variable)Activator.CreateInstance(typeof(Variable<>).MakeGenericType(a_type));
            variable.name = a_name;
            variable.owner = this;
            m_variables.Add(variable);
            return variable;
        }

        public Variable SetValue(string a_name, object a_value)
        {
            Variable variable = GetVariable(a_name, null);
            if (variable == null)
            {
                variable = AddVariable(a_name, a_value != null ? a_value.GetType() : typeof(object));
            }
            variable.objectValue = a_value;
            return variable;
        }

        /// <summary>
        /// The variables with their values as JSON text. Variables bound to a property are left out:
        /// their value lives in the property.
        /// </summary>
        public string Save()
        {
            List<Variable> saved = new List<Variable>();
            for (int i = 0; i < m_variables.Count; i++)
            {
                if (m_variables[i] != null && !m_variables[i].isBound)
                {
                    saved.Add(m_variables[i]);
                }
            }
            return JSONSerializer.Serialize(typeof(List<Variable>), saved);
        }

        /// <summary>
        /// Writes the values of text made by Save into the variables of the same names, adding the
        /// ones missing. Empty text changes nothing and gives false.
        /// </summary>
        public bool Load(string a_json)
        {
            if (string.IsNullOrEmpty(a_json))
            {
                return false;
            }
            List<Variable> loaded = JSONSerializer.Deserialize<List<Variable>>(a_json);
            if (loaded == null)
            {
                return false;
            }
            foreach (Variable source in loaded)
            {
                if (source == null)
                {
                    continue;
                }
                Variable target = GetVariable(source.name, null);
                if (target == null)
                {
                    source.owner = this;
                    m_variables.Add(source);
                }
                else
                {
                    target.objectValue = source.objectValue;
                }
            }
            return true;
        }

        public void ResetToDefault()
        {
            for (int i = 0; i < m_variables.Count; i++)
            {
                if (m_variables[i] != null)
                {
                    m_variables[i].owner = this;
                    m_variables[i].ResetToDefault();
                }
            }
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            _serializedVariables = JSONSerializer.Serialize(typeof(List<Variable>), m_variables);
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            List<Variable> variables = string.IsNullOrEmpty(_serializedVariables) ? null : JSONSerializer.Deserialize<List<Variable>>(_serializedVariables);
            m_variables = variables ?? new List<Variable>();
            for (int i = 0; i < m_variables.Count; i++)
            {
                if (m_variables[i] != null)
                {
                    m_variables[i].owner = this;
                }
            }
        }

        private void RemoveVariable(string a_name)
        {
            m_variables.RemoveAll(v => v != null && v.name == a_name);
        }
    }
}
