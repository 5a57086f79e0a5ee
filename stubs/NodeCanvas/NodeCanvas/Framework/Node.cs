// Stand-in for NodeCanvas.Framework.Node (NodeCanvas library, the game's version): a node of a graph
// with its in and out connections. Execute binds the node's BBParameters to the blackboard it is
// given, marks the node Running and takes the status OnExecute gives; when the graph stops, every
// node that ran is reset (OnReset) to Resting.
using System;
using System.Collections.Generic;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Framework
{
    [Serializable]
    public abstract class Node
    {
        [SerializeField]
        private int _ID;

        [SerializeField]
        private List<Connection> _inConnections = new List<Connection>();

        [SerializeField]
        private List<Connection> _outConnections = new List<Connection>();

        [NonSerialized]
        private Graph m_graph;

        [NonSerialized]
        private Status m_status = Status.Resting;

        [NonSerialized]
        private int m_ignoreChecked;

        public Graph graph
        {
            get { return m_graph; }
            internal set { m_graph = value; }
        }

        /// <summary>
        /// The node's index in its graph, given by Graph.UpdateNodeIDs.
        /// </summary>
        public int ID
        {
            get { return _ID; }
            internal set { _ID = value; }
        }

        /// <summary>
        /// The display name: the class's Name attribute, else the class name.
        /// </summary>
        public string name
        {
            get
            {
                NameAttribute attribute = (NameAttribute)Attribute.GetCustomAttribute(GetType(), typeof(NameAttribute), true);
                return attribute != null ? attribute.name : GetType().Name;
            }
        }

        public Status status
        {
            get { return m_status; }
            protected set { m_status = value; }
        }

        /// <summary>
        /// A counter the node's own class keeps.
        /// </summary>
        public int ignoreChecked
        {
            get { return m_ignoreChecked; }
            set { m_ignoreChecked = value; }
        }

        public List<Connection> inConnections
        {
            get { return _inConnections; }
        }

        public List<Connection> outConnections
        {
            get { return _outConnections; }
        }

        /// <summary>
        /// The most connections the node takes in; -1 for any number.
        /// </summary>
        public abstract int maxInConnections { get; }

        /// <summary>
        /// The most connections the node gives out; -1 for any number.
        /// </summary>
        public abstract int maxOutConnections { get; }

        /// <summary>
        /// The Connection class Graph.ConnectNodes makes for the node's out connections.
        /// </summary>
        public abstract Type outConnectionType { get; }

        public abstract bool allowAsPrime { get; }

        public virtual bool showCommentsBottom
        {
            get { return true; }
        }

        /// <summary>
        /// Runs the node: its BBParameter fields take a_blackboard, it is marked Running, and its
        /// status becomes what OnExecute gives.
        /// </summary>
        public Status Execute(Agent a_agent, IBlackboard a_blackboard, List<IBlackboard> a_nestedBlackboards)
        {
            BBParameter.SetBBFields(this, a_blackboard, a_nestedBlackboards);
            m_status = Status.Running;
            m_status = OnExecute(a_agent ?? Agent.Null, a_blackboard, a_nestedBlackboards);
            return m_status;
        }

        protected virtual Status OnExecute(Agent a_agent, IBlackboard a_blackboard, List<IBlackboard> a_nestedBlackboards)
        {
            return m_status;
        }

        /// <summary>
        /// Back to Resting, with OnReset, when the node has run since its last reset.
        /// </summary>
        internal void Reset()
        {
            if (m_status == Status.Resting)
            {
                return;
            }
            m_status = Status.Resting;
            OnReset();
        }

        protected virtual void OnReset()
        {
        }

        /// <summary>
        /// The library calls it when the graph is paused; nothing in the game pauses a graph, so
        /// the stand-in has no pause and never calls it.
        /// </summary>
        public virtual void OnGraphPaused()
        {
        }

        /// <summary>
        /// Called when Graph.ConnectNodes adds out connection a_index.
        /// </summary>
        public virtual void OnChildConnected(int a_index)
        {
        }

        /// <summary>
        /// The library calls it when the editor takes out connection a_index; the game takes out
        /// no connection, so the stand-in never calls it.
        /// </summary>
        public virtual void OnChildDisconnected(int a_index)
        {
        }

        /// <summary>
        /// Problems found with the node for the given owner; none by default.
        /// </summary>
        public virtual string DebugValidate(GraphOwner a_owner)
        {
            return string.Empty;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
