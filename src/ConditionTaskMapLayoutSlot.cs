using System.Collections.Generic;
using NodeCanvas.Framework;

/// <summary>
/// Base of the conditions checked on a map slot (the agent). Each names the keywords shown for
/// its position, card count and selectable checks.
/// </summary>
public abstract class ConditionTaskMapLayoutSlot : ConditionTask<MapLayoutSlot>
{
	public Keyword m_position = Keyword.MapReveal;
	public Keyword m_numCards = Keyword.MapReveal;
	public Keyword m_selectable = Keyword.MapReveal;

	/// <summary>
	/// The slot the player last selected on the map (the entry when none).
	/// </summary>
	protected MapLayoutSlot LastSelectedSlot
	{
		get { return Map.Instance.LastSelectedSlot; }
	}

	/// <summary>
	/// The task assigned to this condition, when it takes one (it may be unset, so null).
	/// </summary>
	public IEnumerable<Task> Tasks
	{
		get
		{
			ITaskAssignable assignable = this as ITaskAssignable;
			if (assignable != null)
			{
				yield return assignable.task;
			}
		}
	}
}
