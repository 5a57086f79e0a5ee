// Stand-in for NodeCanvas.Framework.Task (NodeCanvas library, the game's version): the base of actions
// and conditions. A task runs on an agent (or on its override agent, read from its overrideAgent
// parameter), with a blackboard its BBParameter fields resolve their names in, for an owner system.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using NodeCanvas.Framework.Internal;
using ParadoxNotion.Design;
using ParadoxNotion.Services;
using UnityEngine;

namespace NodeCanvas.Framework
{
    [Serializable]
    public abstract class Task
    {
        /// <summary>
        /// On a typed task: it also runs when its agent resolves to nothing.
        /// </summary>
        [AttributeUsage(AttributeTargets.Class)]
        public class AllowNullAgentAttribute : Attribute
        {
        }

        [SerializeField]
        private bool _isActive = true;

        [SerializeField]
        private BBParameter<object> _overrideAgent;

        [NonSerialized]
        private Agent m_agent = Agent.Null;

        [NonSerialized]
        private IBlackboard m_blackboard;

        [NonSerialized]
        private List<IBlackboard> m_nestedBlackboards;

        [NonSerialized]
        private ITaskSystem m_ownerSystem;

        [NonSerialized]
        private Node m_node;

        /// <summary>
        /// The display name: the class's Name attribute, else the class name.
        /// </summary>
        public string name
        {
            get
            {
                NameAttribute attribute = (NameAttribute)Attribute.GetCustomAttribute(GetType(), typeof(NameAttribute), true);
                if (attribute != null)
                {
                    return attribute.name;
                }
                string typeName = GetType().Name;
                int tick = typeName.IndexOf('`');
                return tick >= 0 ? typeName.Substring(0, tick) : typeName;
            }
        }

        public bool isActive
        {
            get { return _isActive; }
            set { _isActive = value; }
        }

        /// <summary>
        /// The agent the task runs on: the override agent's value when the agent is overridden,
        /// else the agent of the current (or last) run.
        /// </summary>
        public Agent agent
        {
            get
            {
                if (agentIsOverride)
                {
                    return Agent.Make(_overrideAgent.value);
                }
                return m_agent;
            }
        }

        /// <summary>
        /// The type a typed task needs its agent as; null for an untyped one.
        /// </summary>
        public virtual Type agentType
        {
            get { return null; }
        }

        /// <summary>
        /// Setting it makes an empty override parameter when there is none; clearing it drops the
        /// parameter.
        /// </summary>
        public bool agentIsOverride
        {
            get { return _overrideAgent != null; }
            set
            {
                if (!value)
                {
                    _overrideAgent = null;
                }
                else if (_overrideAgent == null)
                {
                    _overrideAgent = new BBParameter<object>();
                    _overrideAgent.bb = m_blackboard;
                }
            }
        }

        public bool AgentIsOverride
        {
            get { return agentIsOverride; }
            set { agentIsOverride = value; }
        }

        public BBParameter<object> overrideAgent
        {
            get { return _overrideAgent; }
            set { _overrideAgent = value; }
        }

        public BBParameter<object> OverrideAgent
        {
            get { return overrideAgent; }
            set { overrideAgent = value; }
        }

        public string agentInfo
        {
            get { return agentIsOverride ? _overrideAgent.ToString() : "owner"; }
        }

        public IBlackboard blackboard
        {
            get { return m_blackboard; }
        }

        public List<IBlackboard> nestedBlackboards
        {
            get { return m_nestedBlackboards; }
        }

        public ITaskSystem ownerSystem
        {
            get { return m_ownerSystem; }
        }

        /// <summary>
        /// The graph node that holds the task, once the graph has handed out its tasks.
        /// </summary>
        public Node node
        {
            get { return m_node; }
            internal set { m_node = value; }
        }

        protected virtual string info
        {
            get { return name; }
        }

        public virtual string summaryInfo
        {
            get { return info; }
        }

        /// <summary>
        /// This task followed by every task held in its serialized fields, and theirs in turn.
        /// </summary>
        public IEnumerable<Task> Tasks
        {
            get
            {
                List<Task> tasks = new List<Task>();
                CollectTasks(this, tasks);
                return tasks;
            }
        }

        /// <summary>
        /// Makes a_ownerSystem the task's owner, gives its BBParameters the owner's blackboards and
        /// calls OnValidate.
        /// </summary>
        public void SetOwnerSystem(ITaskSystem a_ownerSystem)
        {
            if (a_ownerSystem == null)
            {
                return;
            }
            m_ownerSystem = a_ownerSystem;
            IBlackboard ownerBlackboard = a_ownerSystem.blackboard;
            if (ownerBlackboard != null)
            {
                m_blackboard = ownerBlackboard;
                m_nestedBlackboards = a_ownerSystem.nestedBlackboards;
                BBParameter.SetBBFields(this, m_blackboard, m_nestedBlackboards);
            }
            OnValidate(a_ownerSystem);
        }

        protected virtual void OnValidate(ITaskSystem ownerSystem)
        {
        }

        /// <summary>
        /// Problems found: a [RequiredField] left unset, a [BlackboardOnly] parameter naming no
        /// variable. Empty when there are none.
        /// </summary>
        public virtual string Validate()
        {
            string problems = string.Empty;
            foreach (FieldInfo field in ReflectionTools.GetSerializedFields(GetType()))
            {
                object value = field.GetValue(this);
                BBParameter parameter = value as BBParameter;
                if (field.IsDefined(typeof(RequiredFieldAttribute), true))
                {
                    bool missing;
                    if (parameter != null)
                    {
                        missing = parameter.isNone || (!parameter.useBlackboard && parameter.isNull);
                    }
                    else
                    {
                        UnityEngine.Object unityObject = value as UnityEngine.Object;
                        missing = value == null || (!ReferenceEquals(unityObject, null) && unityObject == null) || (value as string) == string.Empty;
                    }
                    if (missing)
                    {
                        problems += " '" + name + "': " + field.Name + " is required.";
                    }
                }
                if (field.IsDefined(typeof(BlackboardOnlyAttribute), true) && parameter != null && (!parameter.useBlackboard || parameter.isNone))
                {
                    problems += " '" + name + "': " + field.Name + " must name a blackboard variable.";
                }
            }
            return problems;
        }

        /// <summary>
        /// Called when the task's owner lets go of it.
        /// </summary>
        public virtual void Dispose()
        {
        }

        /// <summary>
        /// The owner of type T of a_ownerSystem: the system itself, else what its agent stands for
        /// (or a T component beside it), following agents that are task systems in turn.
        /// </summary>
        public static T GetOwner<T>(ITaskSystem a_ownerSystem) where T : class
        {
            ITaskSystem system = a_ownerSystem;
            List<ITaskSystem> visited = new List<ITaskSystem>();
            while (system != null && !visited.Contains(system))
            {
                visited.Add(system);
                T owner = system as T;
                if (owner != null)
                {
                    return owner;
                }
                Agent systemAgent = system.agent;
                Component component = systemAgent != null ? systemAgent.Component : null;
                if (component == null)
                {
                    return null;
                }
                owner = component as T;
                if (owner != null)
                {
                    return owner;
                }
                if (typeof(T).IsInterface || typeof(Component).IsAssignableFrom(typeof(T)))
                {
                    Component beside = component.GetComponent(typeof(T));
                    if (beside != null)
                    {
                        return beside as T;
                    }
                }
                system = component as ITaskSystem;
            }
            return null;
        }

        protected Coroutine StartCoroutine(IEnumerator a_routine)
        {
            return MonoManager.current.StartCoroutine(a_routine);
        }

        protected static T Instantiate<T>(T a_original) where T : UnityEngine.Object
        {
            return UnityEngine.Object.Instantiate(a_original);
        }

        protected static void Destroy(UnityEngine.Object a_object)
        {
            UnityEngine.Object.Destroy(a_object);
        }

        /// <summary>
        /// Takes the agent and blackboards of a run and binds the BBParameter fields to them. False
        /// when a typed task gets no agent of its type and does not allow that.
        /// </summary>
        internal bool Set(Agent a_agent, IBlackboard a_blackboard, List<IBlackboard> a_nestedBlackboards)
        {
            m_agent = a_agent ?? Agent.Null;
            m_blackboard = a_blackboard;
            m_nestedBlackboards = a_nestedBlackboards;
            BBParameter.SetBBFields(this, a_blackboard, a_nestedBlackboards);

            Type type = agentType;
            if (type != null && ResolveAgentObject(type) == null && !GetType().IsDefined(typeof(AllowNullAgentAttribute), true))
            {
                Debug.LogError("Task '" + name + "' needs an agent of type " + type.Name + " and got " + agent);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The current agent as a_type (see ValueConverter), or null.
        /// </summary>
        protected object ResolveAgentObject(Type a_type)
        {
            Agent current = agent;
            if (current == null || current.IsNull)
            {
                return null;
            }
            return ValueConverter.Convert(current.Object, a_type);
        }

        internal static void CollectTasks(Task a_task, List<Task> a_into)
        {
            if (a_task == null || a_into.Contains(a_task))
            {
                return;
            }
            a_into.Add(a_task);
            foreach (Task nested in ReflectionTools.GetFieldValues<Task>(a_task, true))
            {
                CollectTasks(nested, a_into);
            }
        }

        public override string ToString()
        {
            return summaryInfo;
        }
    }
}
