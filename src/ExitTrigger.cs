/*
 * Reacts when the player enters this object's trigger. It turns off its own colliders, activates
 * the listed objects, and may play an animation and wait for that state to exit. It then marks
 * itself complete and calls OnComplete. A static callback is told about each trigger when it
 * starts.
 */
using System.Collections;
using UnityEngine;

public class ExitTrigger : MonoBehaviour
{
	[SerializeField] private GameObject[] m_enableOnComplete;
	[SerializeField] private AnimatorProxy m_animator;
	[SerializeField] private string m_animation;

	private TriggerExitDelegate m_onComplete;
	private bool m_isComplete;
	private Collider[] m_colliders;

	public static TriggerExitDelegate OnTriggerExitEnabled { get; set; }

	public TriggerExitDelegate OnComplete
	{
		get { return m_onComplete; }
		set { m_onComplete = value; }
	}

	public bool IsComplete
	{
		get { return m_isComplete; }
	}

	public delegate void TriggerExitDelegate(ExitTrigger a_exitTrigger);

	private void Start()
	{
		if (OnTriggerExitEnabled != null)
		{
			OnTriggerExitEnabled(this);
		}
		m_colliders = GetComponents<Collider>();
	}

	private void OnTriggerEnter(Collider a_other)
	{
		Targetable targetable = TargetUtils.GetTargetable(a_other);
		if (targetable != null && targetable.GetComponent<PlayerController>() != null)
		{
			// Only a targetable that carries a PlayerController starts completion; all other
			// colliders are ignored.
			StartCoroutine(Complete());
		}
	}

	private void OnAnimationExit(AnimatorStateInfo? a_stateInfo)
	{
		m_isComplete = true;
	}

	private IEnumerator Complete()
	{
		// The colliders are turned off before the first yield, so later trigger entries do not
		// start this routine again.
		Collider[] colliders = m_colliders;
		for (int i = 0; i < colliders.Length; i++)
		{
			Collider collider = colliders[i];
			collider.enabled = false;
		}

		for (int i = 0; i < m_enableOnComplete.Length; i++)
		{
			m_enableOnComplete[i].SetActive(true);
		}

		if (!string.IsNullOrEmpty(m_animation))
		{
			m_animator.Trigger(m_animation);
			m_animator.SetStateExitedDelegate(m_animation, OnAnimationExit);

			// OnAnimationExit sets m_isComplete once the animator leaves the state named
			// m_animation, and OnComplete waits until then.
			while (!m_isComplete)
			{
				yield return null;
			}
		}
		else
		{
			m_isComplete = true;
		}

		if (m_onComplete != null)
		{
			m_onComplete(this);
		}
	}
}
