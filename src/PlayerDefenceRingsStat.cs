/*
 * Rings defence stat: reports DefenceType.Rings and raises the rings-specific player stat events,
 * wrapping each modification in an Agent from Agent.Make and passing the callback through.
 */
using Fentera;
using NodeCanvas.Framework;
using System;

/// <summary>
/// The rings stat for the player
/// </summary>
public class PlayerDefenceRingsStat : PlayerDefenceStat
{
	protected override DefenceType DefenceType
	{
		get { return DefenceType.Rings; }
	}

	protected override void TriggerModifyEvent( StatModification<ModifiableFloat> a_mod, Action<Agent> a_callback )
	{
		EventManager.Trigger<PlayerStatEventOnModifyDefenceRings>( Agent.Make( a_mod ), a_callback );
	}

	protected override void TriggerModifiedEvent( StatModification<ModifiableFloat> a_mod, Action<Agent> a_callback )
	{
		EventManager.Trigger<PlayerStatEventOnModifiedDefenceRings>( Agent.Make( a_mod ), a_callback );
	}

	protected override void TriggerFloatEvent( StatModification<float> a_mod, Action<Agent> a_callback )
	{
		// Float modifications raise the same on-modify event type as ModifiableFloat ones.
		EventManager.Trigger<PlayerStatEventOnModifyDefenceRings>( Agent.Make( a_mod ), a_callback );
	}
}
