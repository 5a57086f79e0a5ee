/*
 * Holds a NodeCanvas task of type T behind the untyped ITaskAssignable property.
 */
using NodeCanvas.Framework;
using UnityEngine;

public class TaskHolder<T> : ITaskAssignable<T> where T : Task
{
    public T Task;

    public Task task
    {
        get { return Task; }
        set { this.Task = (T)value; }
    }
}
