using UnityEngine;

namespace Fentera
{
	/// <summary>
	/// One thing an actor can do: attack, dash, die, spawn, ... Actions sit in the actor's
	/// behaviour tree and the actor runs one of them at a time: Begin starts it, Process updates it
	/// once a frame while it runs, and Complete ends it. An action that names stimuli is started by
	/// the actor when one of them is posted; the others are chosen by the actor when their
	/// conditions (the Condition components under them) pass.
	/// </summary>
	public class Action : MonoBehaviour, IConditionOwner
	{
		/// <summary>
		/// Type names of the stimuli that start this action, e.g. "StimulusDeath".
		/// </summary>
		[SerializeField] private string[] m_stimuli = new string[0];

		private Actor m_actor;
		private bool m_isRunning;
		private bool m_hasStarted;
		private Stimulus m_stimulus;

		/// <summary>
		/// The actor whose behaviour tree holds this action.
		/// </summary>
		public Actor Actor
		{
			get
			{
				if (m_actor == null)
				{
					m_actor = GetComponentInParent<Actor>();
				}
				return m_actor;
			}
		}

		public Targetable ActorTargetable { get { return Actor != null ? Actor.GetComponent<Targetable>() : null; } }

		protected Transform ActorTransform { get { return Actor.transform; } }

		public bool IsRunning { get { return m_isRunning; } }

		/// <summary>
		/// The stimulus that started the running action; null when it was chosen by its conditions.
		/// </summary>
		protected Stimulus Stimulus { get { return m_stimulus; } }

		internal bool HasStarted { get { return m_hasStarted; } }

		internal bool IsStimulusAction { get { return m_stimuli.Length > 0; } }

		protected virtual void Start()
		{
			m_hasStarted = true;
		}

		internal bool Accepts(Stimulus a_stimulus)
		{
			string stimulusName = a_stimulus.GetType().Name;
			for (int i = 0; i < m_stimuli.Length; i++)
			{
				if (m_stimuli[i] == stimulusName)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when every condition owned by this action passes, a polite AI's attack has its turn
		/// (AIManager.CanCombatantAttack) and, for an IActionCondition, its own check passes too.
		/// </summary>
		internal bool CanBegin()
		{
			Condition[] conditions = GetComponentsInChildren<Condition>();
			for (int i = 0; i < conditions.Length; i++)
			{
				if (ReferenceEquals(conditions[i].Owner, this) && !conditions[i].Check())
				{
					return false;
				}
			}

			// A polite AI attacks in its turn only: while it holds its target's attack slot.
			AIController ai = this is IActionAICombat ? Actor.GetComponent<AIController>() : null;
			if (ai != null && ai.PoliteCombat && AIManager.Instance != null && !AIManager.Instance.CanCombatantAttack(ai.Target, ai))
			{
				return false;
			}

			IActionCondition actionCondition = this as IActionCondition;
			return actionCondition == null || actionCondition.Check();
		}

		internal void SetStimulus(Stimulus a_stimulus)
		{
			m_stimulus = a_stimulus;
		}

		/// <summary>
		/// Starts the action on its actor. False when it is already running or has no actor;
		/// overrides then do nothing.
		/// </summary>
		public virtual bool Begin()
		{
			Actor actor = Actor;
			if (m_isRunning || actor == null)
			{
				return false;
			}

			m_isRunning = true;
			actor.OnActionBegun(this);
			return true;
		}

		/// <summary>
		/// Called by the actor once a frame while the action runs. False once it has stopped
		/// running; overrides then do nothing.
		/// </summary>
		public virtual bool Process()
		{
			return m_isRunning;
		}

		/// <summary>
		/// Ends the action and frees its actor for the next one. Ending an action that is not
		/// running does nothing here.
		/// </summary>
		public virtual void Complete()
		{
			if (!m_isRunning)
			{
				return;
			}

			m_isRunning = false;
			m_stimulus = null;
			Actor.OnActionCompleted(this);
		}
	}
}
