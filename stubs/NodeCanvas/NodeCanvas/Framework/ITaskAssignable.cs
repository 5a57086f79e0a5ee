// Stand-in for NodeCanvas.Framework.ITaskAssignable (NodeCanvas library): something that holds one
// assignable task.
namespace NodeCanvas.Framework
{
    public interface ITaskAssignable
    {
        Task task { get; set; }
    }
}
