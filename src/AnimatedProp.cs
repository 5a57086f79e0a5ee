using System.Collections;
using UnityEngine;

/// <summary>
/// A prop with a model whose animator it plays by state name, and an effect set that it triggers
/// on that model.
/// </summary>
public class AnimatedProp : MonoBehaviour
{
	/// <summary>
	/// Follows one PlayAnimation: Completed turns true once the state has played to its end or
	/// the animator has left it. The event listener given with it hears the animator's events
	/// until then.
	/// </summary>
	public class AnimationMecanimHelper
	{
		private readonly AnimatedProp m_prop;
		private readonly string m_stateName;
		private readonly AnimatorEvents.AnimationEventDelegate m_onAnimationEvent;
		private bool m_completed;

		public AnimationMecanimHelper(AnimatedProp a_prop, string a_stateName, AnimatorEvents.AnimationEventDelegate a_onAnimationEvent)
		{
			m_prop = a_prop;
			m_stateName = a_stateName;
			m_onAnimationEvent = a_onAnimationEvent;
		}

		public bool Completed
		{
			get { return m_completed; }
		}

		public IEnumerator Run()
		{
			Animator animator = m_prop.Animator;
			AnimatorEvents animatorEvents = null;
			if (m_onAnimationEvent != null)
			{
				animatorEvents = AnimatorEvents.Get(animator);
				animatorEvents.OnAnimationEvent += m_onAnimationEvent;
			}

			// The state is entered by the next frame.
			yield return null;

			while (animator != null)
			{
				AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
				if (!info.IsName(m_stateName) || info.normalizedTime >= 1f)
				{
					break;
				}
				yield return null;
			}

			if (animatorEvents != null)
			{
				animatorEvents.OnAnimationEvent -= m_onAnimationEvent;
			}
			m_completed = true;
		}
	}

	[SerializeField] private Model m_model;
	[SerializeField] protected EffectSet m_effectSet;

	private bool m_started;

	public Model Model
	{
		get { return m_model; }
	}

	public Animator Animator
	{
		get { return m_model != null ? m_model.Animator : null; }
	}

	public EffectSet EffectSet
	{
		get { return m_effectSet; }
		set { m_effectSet = value; }
	}

	protected virtual void Awake()
	{
		if (m_model == null)
		{
			m_model = GetComponentInChildren<Model>();
		}
		if (m_model != null)
		{
			m_model.Init(this);
		}
	}

	protected virtual void Start()
	{
		m_started = true;
		if (m_effectSet != null)
		{
			m_effectSet.Init();
		}
	}

	/// <summary>
	/// Gives the prop its model, made from the prefab under this object, and its effect set.
	/// </summary>
	public void Setup(Model a_modelPrefab, EffectSet a_effectSet)
	{
		if (m_model != null)
		{
			Destroy(m_model.gameObject);
		}
		m_model = Model.Create(a_modelPrefab, transform, this);
		SetEffectSet(a_effectSet);
	}

	/// <summary>
	/// A set given after the start-up is initialised at once.
	/// </summary>
	public void SetEffectSet(EffectSet a_effectSet)
	{
		m_effectSet = a_effectSet;
		if (m_started && m_effectSet != null)
		{
			m_effectSet.Init();
		}
	}

	public void TriggerEffect(string a_event)
	{
		if (m_effectSet != null)
		{
			m_effectSet.Trigger(a_event, m_model);
		}
	}

	/// <summary>
	/// Plays the named state of the model's animator from its start.
	/// </summary>
	public AnimationMecanimHelper PlayAnimation(string a_stateName, AnimatorEvents.AnimationEventDelegate a_onAnimationEvent = null)
	{
		Animator.Play(a_stateName, 0, 0f);
		AnimationMecanimHelper helper = new AnimationMecanimHelper(this, a_stateName, a_onAnimationEvent);
		StartCoroutine(helper.Run());
		return helper;
	}

	/// <summary>
	/// Whether the base layer is in the state (or sub-state) of that name.
	/// </summary>
	public bool IsInSubTag(string a_tag)
	{
		Animator animator = Animator;
		return animator != null && animator.GetCurrentAnimatorStateInfo(0).IsName(a_tag);
	}
}
