using NodeCanvas.Framework;

/// <summary>
/// A float stat whose value is its base with an offset and a multiplier applied. Set changes the
/// base; SetOffset and SetMultiplier set the other two parts to the given value.
/// </summary>
public interface IModifiableFloatStat : IStat<float>
{
	float GetOffset();

	float GetMultiplier();

	void SetOffset( float value, System.Action<Agent> a_callback, IStatModSource a_statModSource );

	void SetMultiplier( float value, System.Action<Agent> a_callback, IStatModSource a_statModSource );
}
