using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the behaviour of a character, one action at a time. The actions come from its behaviour
/// tree, highest priority first. Posted stimuli start the actions that name them, the strongest
/// stimulus first; a stimulus weaker than the one that started the running action is dropped.
/// When no stimulus action runs, the first action whose conditions pass is started; it replaces
/// a running action of lower priority, or any running action that can transition.
/// </summary>
public class Actor : MonoBehaviour
{
	[SerializeField] private BehaviourTree m_behaviourTreePrefab;

	private BehaviourTree m_behaviourTree;
	private Fentera.Action[] m_actions = new Fentera.Action[0];
	private readonly List<Stimulus> m_stimuli = new List<Stimulus>();
	private Fentera.Action m_runningAction;
	private Stimulus m_runningStimulus;
	private Fentera.Action m_nextAction;

	public BehaviourTree BehaviourTreePrefab { get { return m_behaviourTreePrefab; } }

	/// <summary>
	/// The action that is taking over while the running one completes; null otherwise.
	/// </summary>
	internal Fentera.Action NextAction { get { return m_nextAction; } }

	private void Awake()
	{
		if (m_behaviourTreePrefab != null)
		{
			// A copy made ahead of time by the level pool is used when there is one.
			BehaviourTree tree = LevelPool.Instance != null ? LevelPool.Instance.Get(m_behaviourTreePrefab) : null;
			if (tree != null)
			{
				tree.transform.SetParent(transform, false);
				tree.gameObject.SetActive(true);
			}
			else
			{
				tree = Instantiate(m_behaviourTreePrefab, transform);
			}
			m_behaviourTree = tree;
			m_actions = m_behaviourTree.Actions;
		}
		else
		{
			m_actions = GetComponentsInChildren<Fentera.Action>(true);
		}
	}

	private void OnEnable()
	{
		if (ActorManager.Instance != null)
		{
			ActorManager.Instance.Actors.Add(this);
		}
	}

	private void OnDisable()
	{
		if (ActorManager.Instance != null)
		{
			ActorManager.Instance.Actors.Remove(this);
		}
	}

	private void Update()
	{
		// Actions set themselves up in Start, so nothing begins before all of them have started.
		for (int i = 0; i < m_actions.Length; i++)
		{
			if (m_actions[i].isActiveAndEnabled && !m_actions[i].HasStarted)
			{
				return;
			}
		}

		ProcessStimuli();
		SelectAction();

		if (m_runningAction != null)
		{
			m_runningAction.Process();
		}
	}

	/// <summary>
	/// Queues a stimulus; it is handled on the actor's next update.
	/// </summary>
	public void PostStimulus(Stimulus a_stimulus)
	{
		m_stimuli.Add(a_stimulus);
	}

	/// <summary>
	/// The running action as T, or null when nothing runs or the running action is no T.
	/// </summary>
	public T GetRunningAction<T>() where T : class
	{
		return m_runningAction as T;
	}

	/// <summary>
	/// Drops the queued stimuli and ends the running action.
	/// </summary>
	public void ClearAllActions()
	{
		m_stimuli.Clear();

		if (m_runningAction != null)
		{
			Fentera.Action action = m_runningAction;
			action.Complete();
			if (m_runningAction == action)
			{
				m_runningAction = null;
				m_runningStimulus = null;
			}
		}
	}

	internal void OnActionBegun(Fentera.Action a_action)
	{
		if (m_runningAction != null && m_runningAction != a_action)
		{
			// One action at a time: the running one ends before the new one takes over.
			Fentera.Action previous = m_runningAction;
			m_nextAction = a_action;
			previous.Complete();
			m_nextAction = null;
		}

		m_runningAction = a_action;
		m_runningStimulus = null;
	}

	internal void OnActionCompleted(Fentera.Action a_action)
	{
		if (m_runningAction == a_action)
		{
			m_runningAction = null;
			m_runningStimulus = null;
		}
	}

	private void ProcessStimuli()
	{
		while (m_stimuli.Count > 0)
		{
			// Strongest first; among equals, the one posted first.
			int best = 0;
			for (int i = 1; i < m_stimuli.Count; i++)
			{
				if (m_stimuli[i].Priority > m_stimuli[best].Priority)
				{
					best = i;
				}
			}

			Stimulus stimulus = m_stimuli[best];
			m_stimuli.RemoveAt(best);

			if (m_runningAction != null && m_runningStimulus != null && stimulus.Priority < m_runningStimulus.Priority)
			{
				continue;
			}

			for (int i = 0; i < m_actions.Length; i++)
			{
				Fentera.Action action = m_actions[i];
				if (action.isActiveAndEnabled && action.Accepts(stimulus))
				{
					StartAction(action, stimulus);
					break;
				}
			}
		}
	}

	private void SelectAction()
	{
		// An action started by a stimulus plays out.
		if (m_runningAction != null && m_runningStimulus != null)
		{
			return;
		}

		IActionTransition transition = m_runningAction as IActionTransition;
		bool canTransition = transition != null && transition.CanTransition;

		for (int i = 0; i < m_actions.Length; i++)
		{
			Fentera.Action action = m_actions[i];
			if (action == m_runningAction)
			{
				if (!canTransition)
				{
					// Nothing of lower priority replaces the running action.
					return;
				}
				continue;
			}

			if (action.IsStimulusAction || !action.isActiveAndEnabled)
			{
				continue;
			}

			if (action.CanBegin())
			{
				StartAction(action, null);
				return;
			}
		}
	}

	private void StartAction(Fentera.Action a_action, Stimulus a_stimulus)
	{
		if (a_action == m_runningAction)
		{
			// Started again by a new stimulus: it ends and begins afresh.
			a_action.Complete();
		}

		a_action.SetStimulus(a_stimulus);
		if (a_action.Begin())
		{
			m_runningStimulus = a_stimulus;
		}
		else
		{
			a_action.SetStimulus(null);
		}
	}
}
