// Stand-in for NodeCanvas.Framework.Graph (NodeCanvas library, the game's version): a set of nodes
// joined by connections, run on an agent with a blackboard. It is the owner system of the tasks its
// nodes hold. A running graph is ticked from the frame loop (MonoManager) until Stop, which resets
// the nodes that ran and calls the start callback. A GraphOwner runs its own copy (Clone), made
// through JSON between PreGraphSerialize and PostGraphSerialize.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NodeCanvas.Framework.Internal;
using ParadoxNotion;
using ParadoxNotion.Serialization;
using ParadoxNotion.Services;
using UnityEngine;

namespace NodeCanvas.Framework
{
    [Serializable]
    public abstract class Graph : ScriptableObject, ITaskSystem
    {
        [SerializeField]
        private List<Node> _nodes = new List<Node>();

        [SerializeField]
        private Node _primeNode;

        [NonSerialized]
        private Agent m_agent = Agent.Null;

        [NonSerialized]
        private IBlackboard m_blackboard;

        [NonSerialized]
        private List<IBlackboard> m_nestedBlackboards = new List<IBlackboard>();

        [NonSerialized]
        private float m_elapsedTime;

        [NonSerialized]
        private bool m_isRunning;

        [NonSerialized]
        private Action<bool> m_onFinish;

        [NonSerialized]
        private GraphOwner m_instanceOwner;

        /// <summary>
        /// The class every node of the graph must derive from.
        /// </summary>
        public abstract Type baseNodeType { get; }

        /// <summary>
        /// When set, StartGraph refuses to start without an agent.
        /// </summary>
        public abstract bool requiresAgent { get; }

        /// <summary>
        /// When set, StartGraph refuses to start without a prime node.
        /// </summary>
        public abstract bool requiresPrimeNode { get; }

        /// <summary>
        /// When set, node edits reorder allNodes from the prime node (see UpdateNodeIDs).
        /// </summary>
        public abstract bool autoSort { get; }

        public List<Node> allNodes
        {
            get { return _nodes; }
        }

        /// <summary>
        /// The node a run enters first. Only a node of this graph that allows it can be set.
        /// </summary>
        public Node primeNode
        {
            get { return _primeNode; }
            set
            {
                if (value == null || (_nodes.Contains(value) && value.allowAsPrime))
                {
                    _primeNode = value;
                    UpdateNodeIDs(autoSort);
                }
            }
        }

        public Agent agent
        {
            get { return m_agent; }
        }

        public IBlackboard blackboard
        {
            get { return m_blackboard; }
        }

        public List<IBlackboard> nestedBlackboards
        {
            get { return m_nestedBlackboards; }
        }

        /// <summary>
        /// Seconds the graph has run, from the frame loop.
        /// </summary>
        public float elapsedTime
        {
            get { return m_elapsedTime; }
        }

        public UnityEngine.Object baseObject
        {
            get { return this; }
        }

        internal GraphOwner instanceOwner
        {
            get { return m_instanceOwner; }
            set { m_instanceOwner = value; }
        }

        /// <summary>
        /// Adds a new node of type T; the first node that may be prime becomes the prime node.
        /// </summary>
        public T AddNode<T>() where T : Node
        {
            if (!baseNodeType.IsAssignableFrom(typeof(T)))
            {
                throw new ArgumentException(typeof(T).Name + " is not a " + baseNodeType.Name + " for " + GetType().Name);
            }
            T node = (T)Activator.CreateInstance(typeof(T));
            node.graph = this;
            _nodes.Add(node);
            if (_primeNode == null && node.allowAsPrime)
            {
                _primeNode = node;
            }
            UpdateNodeIDs(autoSort);
            return node;
        }

        /// <summary>
        /// Links a_source to a_target with a connection of a_source's outConnectionType and tells
        /// a_source (OnChildConnected). Null when either node is full (max connections).
        /// </summary>
        public Connection ConnectNodes(Node a_source, Node a_target)
        {
            if (a_source == null || a_target == null || a_source.graph != this || a_target.graph != this)
            {
                throw new ArgumentException("Both nodes must belong to " + name);
            }
            if ((a_source.maxOutConnections >= 0 && a_source.outConnections.Count >= a_source.maxOutConnections)
                || (a_target.maxInConnections >= 0 && a_target.inConnections.Count >= a_target.maxInConnections))
            {
                return null;
            }
            Connection connection = (Connection)Activator.CreateInstance(a_source.outConnectionType);
            connection.sourceNode = a_source;
            connection.targetNode = a_target;
            a_source.outConnections.Add(connection);
            a_target.inConnections.Add(connection);
            a_source.OnChildConnected(a_source.outConnections.Count - 1);
            UpdateNodeIDs(autoSort);
            return connection;
        }

        public List<T> GetAllNodesOfType<T>() where T : Node
        {
            return _nodes.OfType<T>().ToList();
        }

        /// <summary>
        /// Numbers the nodes by their place in allNodes. With alsoReorderList the list is first put
        /// in order: the prime node, then the nodes it leads to depth first, then the others.
        /// </summary>
        public virtual void UpdateNodeIDs(bool alsoReorderList)
        {
            if (alsoReorderList)
            {
                List<Node> ordered = new List<Node>();
                AddInOrder(_primeNode, ordered);
                for (int i = 0; i < _nodes.Count; i++)
                {
                    AddInOrder(_nodes[i], ordered);
                }
                _nodes.Clear();
                _nodes.AddRange(ordered);
            }
            for (int i = 0; i < _nodes.Count; i++)
            {
                _nodes[i].ID = i;
            }
        }

        /// <summary>
        /// Starts a run on a_agent with a_blackboard: the graph becomes the owner system of its
        /// tasks and is ticked each frame until Stop, which calls a_callback.
        /// </summary>
        public void StartGraph(Agent a_agent, IBlackboard a_blackboard, Action<bool> a_callback)
        {
            if (m_isRunning)
            {
                return;
            }
            a_agent = a_agent ?? Agent.Null;
            if ((requiresAgent && a_agent.IsNull) || (requiresPrimeNode && _primeNode == null))
            {
                Debug.LogError("Graph '" + name + "' cannot start: " + (a_agent.IsNull && requiresAgent ? "it needs an agent" : "it has no prime node"));
                if (a_callback != null)
                {
                    a_callback(false);
                }
                return;
            }
            m_agent = a_agent;
            m_blackboard = a_blackboard;
            m_onFinish = a_callback;
            m_elapsedTime = 0f;
            m_isRunning = true;
            SendTaskOwnerDefaults();
            MonoManager.current.onUpdate += UpdateGraph;
        }

        /// <summary>
        /// Ends the run: resets the nodes that ran and calls the start callback with true.
        /// </summary>
        public void Stop()
        {
            if (!m_isRunning)
            {
                return;
            }
            m_isRunning = false;
            MonoManager.current.onUpdate -= UpdateGraph;
            Node[] nodes = _nodes.ToArray();
            for (int i = 0; i < nodes.Length; i++)
            {
                nodes[i].Reset();
            }
            Action<bool> callback = m_onFinish;
            m_onFinish = null;
            if (callback != null)
            {
                callback(true);
            }
        }

        /// <summary>
        /// One frame of the run.
        /// </summary>
        public void UpdateGraph()
        {
            if (m_isRunning)
            {
                m_elapsedTime += Time.deltaTime;
            }
        }

        /// <summary>
        /// Every node's tasks (and the tasks they hold) get this graph as owner system and their node.
        /// </summary>
        public void SendTaskOwnerDefaults()
        {
            for (int i = 0; i < _nodes.Count; i++)
            {
                Node node = _nodes[i];
                foreach (Task task in GetTasks(node))
                {
                    task.node = node;
                    task.SetOwnerSystem(this);
                }
            }
        }

        /// <summary>
        /// Sends a_eventData to the agent's GameObject as the OnCustomEvent message.
        /// </summary>
        public void SendEvent(EventData a_eventData)
        {
            if (a_eventData != null && !m_agent.IsNull && m_agent.gameObject != null)
            {
                m_agent.gameObject.SendMessage("OnCustomEvent", a_eventData, SendMessageOptions.DontRequireReceiver);
            }
        }

        protected virtual void PreGraphSerialize()
        {
        }

        protected virtual void PostGraphSerialize()
        {
        }

        /// <summary>
        /// Called on a GraphOwner's own copy of the graph once it is made, with the owner's
        /// Transform.
        /// </summary>
        public virtual void OnInstanced(Transform a_transform)
        {
        }

        /// <summary>
        /// A copy of the graph with copies of its nodes, connections and tasks, made by writing the
        /// graph's serialized fields to JSON and reading them into a new graph.
        /// </summary>
        internal Graph Clone()
        {
            FieldInfo[] fields = ReflectionTools.GetSerializedFields(GetType());
            List<object> values = new List<object>(fields.Length);
            string json;
            PreGraphSerialize();
            try
            {
                for (int i = 0; i < fields.Length; i++)
                {
                    values.Add(fields[i].GetValue(this));
                }
                json = JSONSerializer.Serialize(typeof(List<object>), values, true);
            }
            finally
            {
                PostGraphSerialize();
            }

            Graph clone = (Graph)CreateInstance(GetType());
            List<object> copied = (List<object>)JSONSerializer.Deserialize(typeof(List<object>), json, true);
            for (int i = 0; i < fields.Length; i++)
            {
                fields[i].SetValue(clone, ValueConverter.Convert(copied[i], fields[i].FieldType));
            }
            clone.name = name;
            for (int i = 0; i < clone._nodes.Count; i++)
            {
                clone._nodes[i].graph = clone;
            }
            return clone;
        }

        /// <summary>
        /// Called when the owner of this copy goes: stops the run and disposes of the tasks.
        /// </summary>
        internal void Release()
        {
            Stop();
            foreach (Task task in GetAllTasks())
            {
                task.Dispose();
            }
        }

        /// <summary>
        /// Every task the nodes hold, with the tasks those hold.
        /// </summary>
        internal List<Task> GetAllTasks()
        {
            List<Task> tasks = new List<Task>();
            for (int i = 0; i < _nodes.Count; i++)
            {
                foreach (Task task in GetTasks(_nodes[i]))
                {
                    if (!tasks.Contains(task))
                    {
                        tasks.Add(task);
                    }
                }
            }
            return tasks;
        }

        private static List<Task> GetTasks(Node a_node)
        {
            List<Task> tasks = new List<Task>();
            foreach (Task task in ReflectionTools.GetFieldValues<Task>(a_node, true))
            {
                Task.CollectTasks(task, tasks);
            }
            return tasks;
        }

        private static void AddInOrder(Node a_node, List<Node> a_ordered)
        {
            if (a_node == null || a_ordered.Contains(a_node))
            {
                return;
            }
            a_ordered.Add(a_node);
            for (int i = 0; i < a_node.outConnections.Count; i++)
            {
                AddInOrder(a_node.outConnections[i].targetNode, a_ordered);
            }
        }
    }
}
