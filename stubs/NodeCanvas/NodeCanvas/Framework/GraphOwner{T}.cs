// Stand-in for NodeCanvas.Framework.GraphOwner<T> (NodeCanvas library): a GraphOwner of a graph of
// type T; behaviour gives the graph as T.
using System;

namespace NodeCanvas.Framework
{
    public abstract class GraphOwner<T> : GraphOwner where T : Graph
    {
        public T behaviour
        {
            get { return (T)graph; }
        }

        protected override Type graphType
        {
            get { return typeof(T); }
        }
    }
}
