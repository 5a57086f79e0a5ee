// Stand-in for NodeCanvas.Framework.ITaskSystem (NodeCanvas library, the game's version): what owns
// and runs tasks (a graph, or a component such as an event listener): the agent and blackboards the
// tasks use.
using System.Collections.Generic;
using ParadoxNotion;

namespace NodeCanvas.Framework
{
    public interface ITaskSystem
    {
        Agent agent { get; }

        IBlackboard blackboard { get; }

        List<IBlackboard> nestedBlackboards { get; }

        float elapsedTime { get; }

        UnityEngine.Object baseObject { get; }

        /// <summary>
        /// Makes this the owner system of every task it holds.
        /// </summary>
        void SendTaskOwnerDefaults();

        void SendEvent(EventData eventData);
    }
}
