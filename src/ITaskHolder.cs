using System.Collections.Generic;

/// <summary>
/// Something that holds NodeCanvas tasks of its own (a listener's action, a node's conditions,
/// a task's nested tasks), so that a card can gather every task it may run.
/// </summary>
public interface ITaskHolder
{
	IEnumerable<NodeCanvas.Framework.Task> Tasks { get; }
}
