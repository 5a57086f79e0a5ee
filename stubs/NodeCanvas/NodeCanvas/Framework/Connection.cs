// Stand-in for NodeCanvas.Framework.Connection (NodeCanvas library): a link from a source node to a
// target node. Graph.ConnectNodes makes one of the source node's outConnectionType.
using System;
using UnityEngine;

namespace NodeCanvas.Framework
{
    [Serializable]
    public abstract class Connection
    {
        [SerializeField]
        private Node _sourceNode;

        [SerializeField]
        private Node _targetNode;

        public Node sourceNode
        {
            get { return _sourceNode; }
            internal set { _sourceNode = value; }
        }

        public Node targetNode
        {
            get { return _targetNode; }
            internal set { _targetNode = value; }
        }
    }
}
