// Stand-in for NodeCanvas.Framework.GraphOwner (NodeCanvas library, the game's version): a component
// that runs a graph on itself as agent, with its blackboard. Once awake it works on its own copy of
// the graph it is given (Graph.OnInstanced is called on the copy); the copy is ticked from the frame
// loop while it runs, and stopped when the owner is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NodeCanvas.Framework
{
    public abstract class GraphOwner : MonoBehaviour
    {
        [SerializeField]
        private Graph m_graph;

        [NonSerialized]
        private IBlackboard m_blackboard;

        [NonSerialized]
        private bool m_awake;

        /// <summary>
        /// The graph; after Awake, a graph set here is replaced by this owner's own copy.
        /// </summary>
        public Graph graph
        {
            get { return m_graph; }
            set
            {
                if (value != null && !graphType.IsInstanceOfType(value))
                {
                    throw new ArgumentException(value.GetType().Name + " is not a " + graphType.Name);
                }
                m_graph = value;
                if (m_awake)
                {
                    InstanceGraph();
                }
            }
        }

        /// <summary>
        /// The blackboard the graph runs with: the one set, else the one on this GameObject.
        /// </summary>
        public IBlackboard blackboard
        {
            get
            {
                if (m_blackboard == null)
                {
                    m_blackboard = GetComponent<IBlackboard>();
                }
                return m_blackboard;
            }
            set { m_blackboard = value; }
        }

        /// <summary>
        /// Where the editor keeps prefabs of this owner.
        /// </summary>
        public virtual string DefaultPrefabDirectory
        {
            get { return string.Empty; }
        }

        protected abstract Type graphType { get; }

        /// <summary>
        /// Runs the graph on this owner; a_callback gets the outcome when it stops (false at once
        /// when there is no graph or it cannot start).
        /// </summary>
        public void StartBehaviour(Action<bool> a_callback)
        {
            Graph instance = InstanceGraph();
            if (instance == null)
            {
                Debug.LogError(name + " has no graph to start");
                if (a_callback != null)
                {
                    a_callback(false);
                }
                return;
            }
            instance.StartGraph(Agent.Make(this), blackboard, a_callback);
        }

        /// <summary>
        /// Every task held by the graph's nodes (and the tasks those hold); none without a graph.
        /// </summary>
        public IEnumerable<Task> GetTasks()
        {
            return m_graph != null ? m_graph.GetAllTasks() : new List<Task>();
        }

        public void StopBehaviour()
        {
            if (m_graph != null)
            {
                m_graph.Stop();
            }
        }

        protected virtual void Awake()
        {
            m_awake = true;
            InstanceGraph();
        }

        protected virtual void OnDestroy()
        {
            if (m_graph != null && m_graph.instanceOwner == this)
            {
                m_graph.Release();
            }
        }

        private Graph InstanceGraph()
        {
            if (m_graph != null && m_graph.instanceOwner != this)
            {
                Graph instance = m_graph.Clone();
                instance.instanceOwner = this;
                m_graph = instance;
                instance.OnInstanced(transform);
            }
            return m_graph;
        }
    }
}
