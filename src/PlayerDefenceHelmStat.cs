/*
 * Helm defence stat: reports DefenceType.Helm and raises the helm-specific player stat events,
 * wrapping each modification in an Agent from Agent.Make and passing the callback through.
 */
using Fentera;
using NodeCanvas.Framework;
using System;

/// <summary>
/// The helm stat for the player
/// </summary>
public class PlayerDefenceHelmStat : PlayerDefenceStat
{
	protected override DefenceType DefenceType
	{
		get { return DefenceType.Helm; }
	}

	protected override void TriggerModifyEvent( StatModification<ModifiableFloat> a_mod, Action<Agent> a_callback )
	{
		EventManager.Trigger<PlayerStatEventOnModifyDefenceHelm>( Agent.Make( a_mod ), a_callback );
	}

	protected override void TriggerModifiedEvent( StatModification<ModifiableFloat> a_mod, Action<Agent> a_callback )
	{
		EventManager.Trigger<PlayerStatEventOnModifiedDefenceHelm>( Agent.Make( a_mod ), a_callback );
	}

	protected override void TriggerFloatEvent( StatModification<float> a_mod, Action<Agent> a_callback )
	{
		// Float modifications raise the same on-modify event type as ModifiableFloat ones.
		EventManager.Trigger<PlayerStatEventOnModifyDefenceHelm>( Agent.Make( a_mod ), a_callback );
	}
}
