using UnityEngine;

/// <summary>
/// Marks the fight with Kallas: while applied (KallasFight above zero), a prone Kallas can be taken
/// as a prone target even when its prone state is locked (see TargetUtils).
/// </summary>
public class CombatEffectKallasFight : CombatEffect
{
	private static int s_kallasFight;

	/// <summary>
	/// How many Kallas fight effects are applied now.
	/// </summary>
	public static int KallasFight { get { return s_kallasFight; } }

	protected override bool OnApply(ICombatEffectContainer a_container, Targetable a_target, Transform a_origin)
	{
		s_kallasFight++;
		return true;
	}

	protected override void OnRevert(ICombatEffectContainer a_container, Targetable a_target)
	{
		s_kallasFight--;
	}
}
