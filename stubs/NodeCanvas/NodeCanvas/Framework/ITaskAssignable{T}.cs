// Stand-in for NodeCanvas.Framework.ITaskAssignable<T> (NodeCanvas library): an ITaskAssignable whose
// task is of type T.
namespace NodeCanvas.Framework
{
    public interface ITaskAssignable<T> : ITaskAssignable where T : Task
    {
    }
}
