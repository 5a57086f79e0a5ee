// Stand-in for NodeCanvas.Framework.Agent (NodeCanvas library, the game's version): the object a task
// or graph runs on. It wraps any object: a component, a link that resolves to one
// (IAgentComponent), or a plain object such as a stat modification. Two agents of the same object
// are equal.
using UnityEngine;

namespace NodeCanvas.Framework
{
    public sealed class Agent
    {
        private static readonly Agent s_null = new Agent(null);

        private readonly object m_object;

        private Agent(object a_object)
        {
            m_object = a_object;
        }

        /// <summary>
        /// The agent of nothing.
        /// </summary>
        public static Agent Null
        {
            get { return s_null; }
        }

        /// <summary>
        /// Wraps a_object; an Agent is handed back as it is and null gives Null.
        /// </summary>
        public static Agent Make(object a_object)
        {
            Agent agent = a_object as Agent;
            if (agent != null)
            {
                return agent;
            }
            return a_object == null ? s_null : new Agent(a_object);
        }

        /// <summary>
        /// The wrapped object, or null when there is none or it was destroyed.
        /// </summary>
        public object Object
        {
            get { return IsNull ? null : m_object; }
        }

        /// <summary>
        /// True when there is no object or the wrapped engine object was destroyed.
        /// </summary>
        public bool IsNull
        {
            get
            {
                if (m_object == null)
                {
                    return true;
                }
                UnityEngine.Object unityObject = m_object as UnityEngine.Object;
                return !ReferenceEquals(unityObject, null) && unityObject == null;
            }
        }

        /// <summary>
        /// The component the agent stands for: the object itself, what a link resolves to, or the
        /// Transform of a GameObject.
        /// </summary>
        public Component Component
        {
            get
            {
                object obj = Object;
                IAgentComponent agentComponent = obj as IAgentComponent;
                if (agentComponent != null)
                {
                    return agentComponent.Component;
                }
                Component component = obj as Component;
                if (component != null)
                {
                    return component;
                }
                GameObject gameObject = obj as GameObject;
                return gameObject != null ? gameObject.transform : null;
            }
        }

        public GameObject gameObject
        {
            get
            {
                GameObject gameObject = Object as GameObject;
                if (gameObject != null)
                {
                    return gameObject;
                }
                Component component = Component;
                return component != null ? component.gameObject : null;
            }
        }

        public T GetComponent<T>()
        {
            GameObject go = gameObject;
            return go != null ? go.GetComponent<T>() : default(T);
        }

        public override bool Equals(object a_other)
        {
            Agent other = a_other as Agent;
            return other != null && Equals(other.Object, Object);
        }

        public override int GetHashCode()
        {
            object obj = Object;
            return obj != null ? obj.GetHashCode() : 0;
        }

        public override string ToString()
        {
            object obj = Object;
            return obj != null ? obj.ToString() : "null";
        }
    }
}
