using NodeCanvas.Framework;

/// <summary>
/// A value that is read with Get and changed with Set. A change goes through the stat's own events
/// before a_callback runs, and a_source records who caused it.
/// </summary>
public interface IStat<T>
{
	/// <summary>
	/// False while the stat is not in play; tasks then leave it unchanged.
	/// </summary>
	bool Active { get; }

	T Get();

	void Set( T a_value, System.Action<Agent> a_callback, IStatModSource a_source );
}
