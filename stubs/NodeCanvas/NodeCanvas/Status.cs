// Stand-in for NodeCanvas.Status (NodeCanvas library, the game's version keeps it in the NodeCanvas
// namespace): the state of a node or an action. Resting is what a reset leaves.
namespace NodeCanvas
{
    public enum Status
    {
        Failure = 0,
        Success = 1,
        Running = 2,
        Resting = 3
    }
}
