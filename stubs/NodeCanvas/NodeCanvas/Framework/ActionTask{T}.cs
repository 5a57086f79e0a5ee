// Stand-in for NodeCanvas.Framework.ActionTask<T> (NodeCanvas library, the game's version): an action
// whose agent must be (or stand for) a T; agentObject gives it as T.
using System;

namespace NodeCanvas.Framework
{
    [Serializable]
    public abstract class ActionTask<T> : ActionTask where T : class
    {
        public override Type agentType
        {
            get { return typeof(T); }
        }

        public T agentObject
        {
            get { return ResolveAgentObject(typeof(T)) as T; }
        }
    }
}
