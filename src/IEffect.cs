/// <summary>
/// Marks the effect components that EffectManager keeps track of.
/// </summary>
public interface IEffect
{
}
