using System;
using Fentera;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// A companion's maximum health, kept on its card between fights. It never drops below 1. Only
/// the simple event is raised for it.
/// </summary>
public class CompanionMaxHealthStat : ModifiableFloatStat
{
	protected override ModifiableFloat GetFinalValue(ModifiableFloat a_diff)
	{
		return Mathf.Max(Value + a_diff, 1.0f);
	}

	protected override void TriggerModifyEvent(StatModification<ModifiableFloat> a_mod, Action<Agent> a_callback)
	{
		a_callback(Agent.Make(a_mod));
	}

	protected override void TriggerModifiedEvent(StatModification<ModifiableFloat> a_mod, Action<Agent> a_callback)
	{
		a_callback(Agent.Make(a_mod));
	}

	protected override void TriggerSimpleEvent(StatModification<ModifiableFloat> a_mod, Action<Agent> a_callback)
	{
		EventManager.Trigger<SimpleEventOnModifiedCompanionMaxHealth>(Agent.Make(a_mod), a_callback);
	}

	protected override void TriggerFloatEvent(StatModification<float> a_mod, Action<Agent> a_callback)
	{
		EventManager.Trigger<SimpleEventOnModifiedCompanionMaxHealth>(Agent.Make(a_mod), a_callback);
	}
}
