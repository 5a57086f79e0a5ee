/*
 * A menu on the MenuManager stacks that drives Transition components when it is shown or hidden.
 * The static Transition method hides the outgoing menu's transitions and shows the incoming one's,
 * skipping external transitions the two menus share. It works out how long each side takes, then
 * calls OnClose on the old menu before OnOpen on the new one. OnOpen records the auto-show state
 * of shared transitions, taking it over from the previous menu, and OnClose restores it. Pause
 * state follows the menu that ends up visible.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class Menu : MonoBehaviour
{
	#region Serialized variables

	[SerializeField]
	protected bool m_deactivateOnHide = true;

	[SerializeField]
	private MenuManager.StackPriority m_priority;

	[SerializeField]
	private bool m_instantiatedOnDemand;

	[SerializeField]
	private Transition[] m_externalTransitions;

	/// <summary>
	/// Shared transitions whose auto-show state is saved on open and restored on close.
	/// </summary>
	[SerializeField]
	private Transition[] m_externalSetAutoTransitions;

	[SerializeField]
	private bool m_pauseOnOpen;

	[SerializeField]
	private LightingPreset m_lightingPreset;

	#endregion

	public delegate void OnMenuTransitionHandler(Menu a_menu, bool a_showing);

	private Transition[] m_localTransitions;
	private bool m_isTransitioning = false;
	/// <summary>
	/// Filled in OnOpen; a value inherited from the previous menu takes precedence over the
	/// transition's own AutoShow, so a chain of menus restores the state from before the first one
	/// opened.
	/// </summary>
	private Dictionary<Transition, bool> m_externalAutoStates;
	private bool m_isOpen = false;

	public bool InstantiatedOnDemand
	{
		get { return m_instantiatedOnDemand; }
	}

	public MenuManager.StackPriority Priority
	{
		get { return m_priority; }
	}

	public bool PauseOnOpen
	{
		get { return m_pauseOnOpen; }
	}

	public OnMenuTransitionHandler OnTransitionStart { get; set; }
	public OnMenuTransitionHandler OnTransitionsComplete { get; set; }

	public Transition[] ExternalTransitions
	{
		get { return m_externalTransitions; }
	}

	public bool IsTransitioning
	{
		get
		{
			return m_isTransitioning;
		}
	}

	/// <summary>
	/// Yields external transitions first, then local ones, which exist only after
	/// GetLocalTransitions has run.
	/// </summary>
	public IEnumerable<Transition> Transitions
	{
		get
		{
			foreach (Transition transition in m_externalTransitions)
				yield return transition;
			if (m_localTransitions != null)
			{
				foreach (Transition transition in m_localTransitions)
					yield return transition;
			}

			yield break;
		}
	}

	public bool Open
	{
		get { return m_isOpen; }
	}

	/// <summary>
	/// Called when next menu is being pushed to stack
	/// </summary>
	public virtual void OnOpen(float delay, Menu a_fromMenu)
	{
		// Relies on being called after the previous menu's OnClose, which leaves that menu's saved
		// states in place for reading here.
		Dictionary<Transition, bool> prevTransitionStates = null;
		if (a_fromMenu != null)
			prevTransitionStates = a_fromMenu.m_externalAutoStates;
		m_externalAutoStates = new Dictionary<Transition, bool>();
		for (int i = 0; i < m_externalSetAutoTransitions.Length; ++i)
		{
			Transition transition = m_externalSetAutoTransitions[i];
			bool state = transition.AutoShow;
			bool prevState;
			if (prevTransitionStates != null && prevTransitionStates.TryGetValue(transition, out prevState))
				state = prevState;
			m_externalAutoStates.Add(transition, state);
			transition.SetAutoShow(delay, false);
		}

		if (m_lightingPreset != null)
			m_lightingPreset.TriggerOn();
		m_isTransitioning = true;
		if (OnTransitionStart != null)
			OnTransitionStart(this, true);
		m_isOpen = true;
	}

	/// <summary>
	/// Called when this menu is being removed from stack.
	/// </summary>
	public virtual void OnClose(float a_delay, Menu a_toMenu)
	{
		Transition[] toTransitions = null;
		if (a_toMenu != null)
			toTransitions = a_toMenu.m_externalSetAutoTransitions;
		for (int i = 0; i < m_externalSetAutoTransitions.Length; ++i)
		{
			if (toTransitions == null || !toTransitions.Contains(m_externalSetAutoTransitions[i]))
			{
				bool prevState;
				if (m_externalAutoStates.TryGetValue(m_externalSetAutoTransitions[i], out prevState))
				{
					if (prevState)
						m_externalSetAutoTransitions[i].SetAutoShow(a_delay, false);
					else
						m_externalSetAutoTransitions[i].SetAutoHide(false);
				}
			}
		}

		if (m_lightingPreset != null)
			m_lightingPreset.TriggerOff();
		if (OnTransitionStart != null)
			OnTransitionStart(this, false);
		m_isOpen = false;
	}

	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
		// A menu that is not the current one on its stack starts hidden, unless it stays active
		// when hidden or is instantiated on demand.
		if (MenuManager.Instance.CurrentMenu(Priority) != this && m_deactivateOnHide && !m_instantiatedOnDemand)
			gameObject.SetActive(false);
	}

	protected virtual void OnEnable()
	{
	}

	public void GetLocalTransitions()
	{
		m_localTransitions = GetComponentsInChildren<Transition>(true);
	}

	/// <summary>
	/// Called when the menu's animations end; listeners receive showing as the inverse of hide.
	/// </summary>
	public void SetAnimatingFinished(bool hide)
	{
		if (m_deactivateOnHide)
		{
			if (hide)
				gameObject.SetActive(false);
		}

		m_isTransitioning = false;
		if (OnTransitionsComplete != null)
			OnTransitionsComplete(this, !hide);
	}

	/// <summary>
	/// Only transitions with Yield set add to a duration, and each side takes its longest one.
	/// External transitions shared by both menus are neither hidden nor shown, so they stay on
	/// screen.
	/// </summary>
	public static void Transition(Menu from, Menu to, out MenuStack.Transition outTransition,
		out MenuStack.Transition inTransition)
	{
		outTransition = null;
		if (from != null)
		{
			outTransition = new MenuStack.Transition(from);
			if (from.m_localTransitions != null)
			{
				foreach (Transition transition in from.m_localTransitions)
				{
					float duration = transition.SetMenuHide();
					if (transition.Yield)
						outTransition.Duration = Mathf.Max(duration, outTransition.Duration);
				}
			}

			// With no target, the menu that becomes visible is the current menu of the nearest
			// lower-priority stack that has one, and its external transitions are kept.
			IEnumerable<Transition> exceptTransitions = null;
			if (to != null)
				exceptTransitions = from.m_externalTransitions.Except(to.m_externalTransitions);
			else
			{
				for (int i = (int) from.Priority - 1; i >= 0; --i)
				{
					Menu nextMenu = MenuManager.Instance.CurrentMenu((MenuManager.StackPriority) i);
					if (nextMenu != null)
					{
						exceptTransitions = from.m_externalTransitions.Except(nextMenu.m_externalTransitions);
						break;
					}
				}
			}

			if (exceptTransitions == null)
				exceptTransitions = from.m_externalTransitions;

			foreach (Transition transition in exceptTransitions)
			{
				if (transition != null)
				{
					float duration = transition.SetMenuHide();
					if (transition.Yield)
						outTransition.Duration = Mathf.Max(duration, outTransition.Duration);
				}
			}
		}

		// The incoming show is delayed by the outgoing hide time; for example, yielding hides of
		// 0.3 and 0.5 seconds give a fade of 0.5, and the fade is 0 when there is no outgoing
		// menu.
		float fade = outTransition == null ? 0f : outTransition.Duration;

		if (from != null)
			from.OnClose(fade, to);

		Menu passMenu = to;
		if (passMenu == null)
		{
			// Same search as above: it finds the menu that will be visible after a pop, so pause
			// can follow it.
			for (int i = (int) from.Priority - 1; i >= 0; --i)
			{
				passMenu = MenuManager.Instance.CurrentMenu((MenuManager.StackPriority) i);
				if (passMenu != null)
					break;
			}
		}

		// Pause follows the menu that ends up visible, not only the target; under a menu of a higher
		// stack, that menu keeps it.
		if (MenuManager.Instance.CheckPriority((from != null ? from : to).Priority))
			CheckPause(passMenu);

		inTransition = new MenuStack.Transition(to);

		if (to != null)
		{
			if (to.m_deactivateOnHide)
				to.gameObject.SetActive(true);
			to.GetLocalTransitions();
			inTransition = new MenuStack.Transition(to);
			if (to.m_localTransitions != null)
			{
				foreach (Transition transition in to.m_localTransitions)
				{
					float duration = transition.SetMenuShow(fade);
					if (transition.Yield)
						inTransition.Duration = Mathf.Max(duration, inTransition.Duration);
				}
			}

			IEnumerable<Transition> exceptTransitions = from == null
				? to.m_externalTransitions
				: to.m_externalTransitions.Except(from.m_externalTransitions);
			foreach (Transition transition in exceptTransitions)
			{
				if (transition != null)
				{
					float duration = transition.SetMenuShow(fade);
					if (transition.Yield)
						inTransition.Duration = Mathf.Max(duration, inTransition.Duration);
				}
			}

			// OnOpen runs after from.OnClose so it can take over from's saved auto-show states.
			to.OnOpen(fade, from);
		}
	}

	/// <summary>
	/// Brings pause to match the given menu: it pauses the game and sound if the menu has
	/// PauseOnOpen, unpauses them if the menu is null or lacks it, and does nothing if they already
	/// match.
	/// </summary>
	public static void CheckPause(Menu a_menu)
	{
		if (MenuManager.Instance.Paused)
		{
			if (a_menu == null || !a_menu.PauseOnOpen)
			{
				MenuManager.Instance.Paused = false;
				SoundManager.Instance.Pause(false);
			}
		}
		else
		{
			if (a_menu != null && a_menu.PauseOnOpen)
			{
				MenuManager.Instance.Paused = true;
				SoundManager.Instance.Pause(true);
			}
		}
	}
}
