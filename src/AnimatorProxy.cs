using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives an animator by trigger name and parameter hash, holds a global playback speed and calls
/// back when a named state of the base layer is left. A state counts as left once it is no
/// longer the current one or has played to its end.
/// </summary>
public class AnimatorProxy : MonoBehaviour
{
	public delegate void StateExitedDelegate(AnimatorStateInfo? a_stateInfo);

	[SerializeField] private Animator m_animator;

	private float m_globalSpeed = 1f;
	private readonly Dictionary<string, StateWatch> m_stateExitedDelegates = new Dictionary<string, StateWatch>();

	/// <summary>
	/// A state waited on: its callback, and its last seen info while it was current.
	/// </summary>
	private class StateWatch
	{
		public StateExitedDelegate OnExited;
		public AnimatorStateInfo? LastInfo;
	}

	public Animator Animator
	{
		get
		{
			if (m_animator == null)
			{
				m_animator = GetComponentInChildren<Animator>();
			}
			return m_animator;
		}
	}

	public void Trigger(string a_trigger)
	{
		Animator.SetTrigger(a_trigger);
	}

	public void ResetTrigger(string a_trigger)
	{
		Animator.ResetTrigger(a_trigger);
	}

	/// <summary>
	/// Puts the animator back to its default state and parameters.
	/// </summary>
	public void ResetAnimator()
	{
		Animator.Rebind();
	}

	public void SetFloat(int a_id, float a_value)
	{
		Animator.SetFloat(a_id, a_value);
	}

	public float GetGlobalSpeed()
	{
		return m_globalSpeed;
	}

	public void SetGlobalSpeed(float a_speed)
	{
		m_globalSpeed = a_speed;
		Animator.speed = a_speed;
	}

	/// <summary>
	/// Calls a_onExited once, when the named state is left after having been entered. A null
	/// delegate stops waiting on the state.
	/// </summary>
	public void SetStateExitedDelegate(string a_stateName, StateExitedDelegate a_onExited)
	{
		if (a_onExited == null)
		{
			m_stateExitedDelegates.Remove(a_stateName);
			return;
		}

		StateWatch watch = new StateWatch();
		watch.OnExited = a_onExited;
		m_stateExitedDelegates[a_stateName] = watch;
	}

	private void Update()
	{
		if (m_stateExitedDelegates.Count == 0 || Animator == null)
		{
			return;
		}

		AnimatorStateInfo info = Animator.GetCurrentAnimatorStateInfo(0);
		List<string> exited = null;
		foreach (KeyValuePair<string, StateWatch> pair in m_stateExitedDelegates)
		{
			StateWatch watch = pair.Value;
			bool isCurrent = info.IsName(pair.Key);
			if (isCurrent && info.normalizedTime < 1f)
			{
				watch.LastInfo = info;
			}
			else if (watch.LastInfo.HasValue || isCurrent)
			{
				if (isCurrent)
				{
					watch.LastInfo = info;
				}
				if (exited == null)
				{
					exited = new List<string>();
				}
				exited.Add(pair.Key);
			}
		}

		if (exited == null)
		{
			return;
		}

		// Callbacks run after the walk, as they may set new delegates.
		foreach (string stateName in exited)
		{
			StateWatch watch;
			if (m_stateExitedDelegates.TryGetValue(stateName, out watch))
			{
				m_stateExitedDelegates.Remove(stateName);
				watch.OnExited(watch.LastInfo);
			}
		}
	}
}
