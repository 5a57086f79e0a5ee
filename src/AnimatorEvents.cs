using UnityEngine;

/// <summary>
/// Sits on an animator's object and hands the animation events of its clips on to listeners. It
/// keeps the state that was playing when each event fired, so a listener can tell which state
/// sent it.
/// </summary>
public class AnimatorEvents : MonoBehaviour
{
	public delegate void AnimationEventDelegate(AnimatorEvents a_animatorEvents, AnimationEvent a_animationEvent);

	private Animator m_animator;
	private AnimationEvent m_currentEvent;
	private AnimatorStateInfo m_currentEventState;

	public event AnimationEventDelegate OnAnimationEvent;

	/// <summary>
	/// The events component of the proxy's animator, added on first use.
	/// </summary>
	public static AnimatorEvents Get(AnimatorProxy a_animatorProxy)
	{
		return Get(a_animatorProxy.Animator);
	}

	public static AnimatorEvents Get(Animator a_animator)
	{
		AnimatorEvents animatorEvents = a_animator.GetComponent<AnimatorEvents>();
		if (animatorEvents == null)
		{
			animatorEvents = a_animator.gameObject.AddComponent<AnimatorEvents>();
		}
		return animatorEvents;
	}

	private void Awake()
	{
		m_animator = GetComponent<Animator>();
	}

	/// <summary>
	/// Whether the event was fired by the named state of the base layer.
	/// </summary>
	public bool IsEventFromState(string a_stateName, AnimationEvent a_animationEvent)
	{
		AnimatorStateInfo state = ReferenceEquals(a_animationEvent, m_currentEvent)
			? m_currentEventState
			: m_animator.GetCurrentAnimatorStateInfo(0);
		return state.IsName(a_stateName);
	}

	/// <summary>
	/// The function the clips' animation events call.
	/// </summary>
	public void AnimatorEvent(AnimationEvent a_animationEvent)
	{
		m_currentEvent = a_animationEvent;
		m_currentEventState = m_animator.GetCurrentAnimatorStateInfo(0);

		AnimationEventDelegate handler = OnAnimationEvent;
		if (handler != null)
		{
			handler(this, a_animationEvent);
		}

		m_currentEvent = null;
	}
}
