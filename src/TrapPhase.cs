/*
 * Base class for one step of a trap cycle. ProcessPhase wraps a subclass's Process routine. When
 * the parent Trap yields both a model and an effect set, it first subscribes to the model's
 * animator events and fires the start effect. Afterwards it unsubscribes, fires a stop for each
 * effect still tracked as started, and then fires the stop effect. Animation events named with the
 * effect_ prefix trigger their registered effect and record its tag when that effect needs a later
 * stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class TrapPhase : MonoBehaviour
{
	[SerializeField] private string m_startEffect;
	[SerializeField] private string m_stopEffect;

	protected Trap Trap => ObjectUtils.GetParent<Trap>(transform.parent);

	private Model Model => ModelUtils.GetModel<Trap>(Trap);
	private EffectSet EffectSet => EffectUtils.GetEffectSet<Trap>(Trap);

	private List<string> m_startedEffects = new List<string>();

	protected virtual void Awake()
	{
	}

	public IEnumerator ProcessPhase()
	{
		Model model = Model;
		EffectSet effectSet = EffectSet;
		if (model != null && effectSet != null)
		{
			if (model.AnimatorProxy != null)
			{
				AnimatorEvents animatorEvents = AnimatorEvents.Get(model.AnimatorProxy);
				animatorEvents.OnAnimationEvent += OnAnimationEvent;
			}

			if (!string.IsNullOrEmpty(m_startEffect))
			{
				effectSet.Trigger(m_startEffect, model);
			}
		}

		// The inner routine is stepped by hand and each value yielded, so the clean-up below waits
		// for Process to finish. Any nested routine that Process yields is passed up to Unity.
		IEnumerator processRoutine = Process();
		while (processRoutine.MoveNext())
		{
			yield return processRoutine.Current;
		}

		if (model != null && effectSet != null)
		{
			if (model.AnimatorProxy != null)
			{
				AnimatorEvents animatorEvents = AnimatorEvents.Get(model.AnimatorProxy);
				animatorEvents.OnAnimationEvent -= OnAnimationEvent;
			}

			for (int i = 0; i < m_startedEffects.Count; i++)
			{
				string tag = m_startedEffects[i];
				// Each tag still open gets its tag plus _stop, so effects whose stop event never
				// arrived end with the phase.
				effectSet.Trigger(tag + "_stop", model);
			}
			m_startedEffects.Clear();

			if (!string.IsNullOrEmpty(m_stopEffect))
			{
				effectSet.Trigger(m_stopEffect, model);
			}
		}
	}

	protected abstract IEnumerator Process();

	private void OnAnimationEvent(AnimatorEvents a_animatorEvents, AnimationEvent a_animationEvent)
	{
		string eventName = a_animationEvent.stringParameter;
		// Events without this prefix are ignored.
		if (eventName.StartsWith("effect_"))
		{
			Model model = Model;
			EffectSet effectSet = EffectSet;
			EffectEventInfo eventInfo = EffectEventRegistry.Get(eventName);
			effectSet.Trigger(eventInfo.Name, model);
			bool hasToStop = false;
			switch (eventInfo.Type)
			{
				case EffectEventType.Default:
					// A Default event needs a later stop only when the event's float parameter is
					// nonzero.
					hasToStop = a_animationEvent.floatParameter != 0.0f;
					break;
				case EffectEventType.Start:
					hasToStop = true;
					break;
				case EffectEventType.Stop:
					hasToStop = false;
					// A Stop event removes one matching tag, so that effect is not stopped again
					// at the end of the phase.
					m_startedEffects.Remove(eventInfo.Tag);
					break;
				default:
					throw new NotSupportedException();
			}
			if (hasToStop)
			{
				m_startedEffects.Add(eventInfo.Tag);
			}
		}
	}
}
