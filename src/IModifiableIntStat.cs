using NodeCanvas.Framework;

/// <summary>
/// The whole-number view of a modifiable stat: its base, offset and multiplier read and written as
/// ints.
/// </summary>
public interface IModifiableIntStat : IStat<int>
{
	int GetOffset();

	int GetMultiplier();

	void SetOffset( int value, System.Action<Agent> a_callback, IStatModSource a_statModSource );

	void SetMultiplier( int value, System.Action<Agent> a_callback, IStatModSource a_statModSource );
}
