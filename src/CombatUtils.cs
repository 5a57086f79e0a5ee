/// <summary>
/// Helpers shared by the combat actions.
/// </summary>
public static class CombatUtils
{
	/// <summary>
	/// True while the action is being ended because its actor is going straight into another AI
	/// attack; the ending attack then leaves the attack bookkeeping to the next one.
	/// </summary>
	public static bool IsTransitioningToCombat(Fentera.Action a_action)
	{
		Actor actor = a_action.Actor;
		return actor != null && actor.NextAction is IActionAICombat;
	}

	/// <summary>
	/// Whether the container's attack can be blocked: it must be blockable and not ignore blocks.
	/// </summary>
	public static bool IsBlockable(ICombatEffectContainer a_container)
	{
		return a_container.IsBlockable && !a_container.IgnoreBlock;
	}

	/// <summary>
	/// Shows the warning of an incoming melee attack on the attacker's model; the blockable and
	/// unblockable warnings differ.
	/// </summary>
	public static void StartMeleeEffect(EffectSet a_effectSet, Model a_model, bool a_blockable)
	{
		if (a_effectSet != null)
		{
			a_effectSet.Trigger(a_blockable ? "melee_blockable_start" : "melee_unblockable_start", a_model);
		}
	}

	public static void StopMeleeEffect(EffectSet a_effectSet, Model a_model, bool a_blockable)
	{
		if (a_effectSet != null)
		{
			a_effectSet.Trigger(a_blockable ? "melee_blockable_stop" : "melee_unblockable_stop", a_model);
		}
	}

	public static CombatSourceInfo GetCombatSourceInfo(Targetable a_source, CombatSource a_combatSource)
	{
		return new CombatSourceInfo(a_source, a_combatSource);
	}
}
