using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A set of effects, on this object's children. Triggering an event plays every effect that
/// starts or stops on it, on the model given.
/// </summary>
public class EffectSet : MonoBehaviour
{
	private Dictionary<string, List<Effect>> m_effectsByEvent;

	/// <summary>
	/// Gathers the effects by their start and stop events; it runs once.
	/// </summary>
	public void Init()
	{
		if (m_effectsByEvent != null)
		{
			return;
		}

		m_effectsByEvent = new Dictionary<string, List<Effect>>();
		foreach (Effect effect in GetComponentsInChildren<Effect>(true))
		{
			AddEvent(effect.StartEvent, effect);
			if (effect.HasStopEvent && effect.StopEvent != effect.StartEvent)
			{
				AddEvent(effect.StopEvent, effect);
			}
		}
	}

	void AddEvent(string a_event, Effect a_effect)
	{
		if (string.IsNullOrEmpty(a_event))
		{
			return;
		}

		List<Effect> effects;
		if (!m_effectsByEvent.TryGetValue(a_event, out effects))
		{
			effects = new List<Effect>();
			m_effectsByEvent.Add(a_event, effects);
		}
		effects.Add(a_effect);
	}

	public void Trigger(string a_event, Model a_model, EffectContext? a_context = null, EffectController.EffectChannel a_channelsTriggered = EffectController.EffectChannel.None)
	{
		Init();

		List<Effect> effects;
		if (a_event == null || !m_effectsByEvent.TryGetValue(a_event, out effects))
		{
			return;
		}

		for (int i = 0; i < effects.Count; i++)
		{
			effects[i].Trigger(a_event, a_model, a_context, a_channelsTriggered);
		}
	}
}
