// Stand-in for NodeCanvas.Framework.IAgentComponent (NodeCanvas library, the game's version): an
// object that stands for a component (a link), which an Agent resolves through Component.
using UnityEngine;

namespace NodeCanvas.Framework
{
    public interface IAgentComponent
    {
        Component Component { get; }
    }
}
