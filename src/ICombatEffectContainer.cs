/// <summary>
/// Something that holds combat effects and applies them (an attack, an attribute set, a modifier,
/// a trap). The effects read who applied them (Source), where to show their visuals (Model,
/// EffectSet) and how they may be blocked.
/// </summary>
public interface ICombatEffectContainer
{
	Targetable Source { get; }
	Model Model { get; }
	EffectSet EffectSet { get; }
	CombatSourceInfo CombatSourceInfo { get; }
	CombatCategory Category { get; }
	CombatStage Stage { get; }
	bool IsBlockable { get; }
	bool IsInterceptable { get; }
	bool IgnoreBlock { get; }
	CombatEffect[] CombatEffects { get; }
}
