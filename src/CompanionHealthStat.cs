using System;
using Fentera;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// A companion's health, kept on its card between fights. It never drops below 0 nor rises above
/// the companion's maximum health. Only the simple event is raised for it.
/// </summary>
public class CompanionHealthStat : FloatStat
{
	protected override float GetFinalValue(float a_diff)
	{
		CompanionStats stats = GetComponent<CompanionStats>();
		float max = stats != null ? (float)stats.MaxHealth.Get() : float.MaxValue;
		return Mathf.Clamp(Value + a_diff, 0.0f, max);
	}

	protected override void TriggerModifyEvent(StatModification<float> a_mod, Action<Agent> a_callback)
	{
		a_callback(Agent.Make(a_mod));
	}

	protected override void TriggerModifiedEvent(StatModification<float> a_mod, Action<Agent> a_callback)
	{
		a_callback(Agent.Make(a_mod));
	}

	protected override void TriggerSimpleEvent(StatModification<float> a_mod, Action<Agent> a_callback)
	{
		EventManager.Trigger<SimpleEventOnModifiedCompanionHealth>(Agent.Make(a_mod), a_callback);
	}
}
