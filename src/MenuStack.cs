using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The menus of one MenuManager.StackPriority, the top one shown. Pushing and popping run
/// Menu.Transition between the old and the new top; the stack is transitioning until the hide of
/// the one and the show of the other have run their durations (in unscaled time, advanced by the
/// MenuManager each frame). A menu made on demand is destroyed once it has been hidden off the stack.
/// </summary>
public class MenuStack
{
    /// <summary>
    /// One menu's part of a change: how long until it has finished showing or hiding.
    /// </summary>
    public class Transition
    {
        private readonly Menu m_menu;

        public Transition(Menu a_menu)
        {
            m_menu = a_menu;
        }

        public float Duration { get; set; }

        internal Menu Menu
        {
            get { return m_menu; }
        }

        internal float Elapsed { get; set; }

        internal bool Hide { get; set; }
    }

    #region Variables

    private readonly List<Menu> m_stack = new List<Menu>();
    private readonly List<Transition> m_running = new List<Transition>();
    private readonly List<Menu> m_pendingRemovals = new List<Menu>();

    #endregion

    /// <summary>
    /// The menus, bottom first.
    /// </summary>
    public List<Menu> Stack
    {
        get { return m_stack; }
    }

    public bool IsTransitioning
    {
        get { return m_running.Count > 0; }
    }

    public Menu CurrentMenu()
    {
        return m_stack.Count > 0 ? m_stack[m_stack.Count - 1] : null;
    }

    #region Changes

    /// <summary>
    /// Puts the menu on top. A menu already on top stays as it is.
    /// </summary>
    public void Push(Menu a_menu)
    {
        Menu from = CurrentMenu();
        if (from == a_menu)
            return;

        m_stack.Add(a_menu);
        Run(from, a_menu);
    }

    public void Pop()
    {
        Menu from = CurrentMenu();
        if (from == null)
            return;

        m_stack.RemoveAt(m_stack.Count - 1);
        Run(from, CurrentMenu());
    }

    /// <summary>
    /// Empties the stack, hiding only the top menu (the others are hidden already).
    /// </summary>
    public void PopAll()
    {
        Menu from = CurrentMenu();
        if (from == null)
            return;

        for (int i = 0; i < m_stack.Count - 1; ++i)
            DestroyIfOnDemand(m_stack[i]);

        m_stack.Clear();
        Run(from, null);
    }

    /// <summary>
    /// Replaces the top menu with another in one change.
    /// </summary>
    public void PopAndPush(Menu a_menu)
    {
        Menu from = CurrentMenu();
        if (from != null)
            m_stack.RemoveAt(m_stack.Count - 1);

        m_stack.Add(a_menu);
        if (from != a_menu)
            Run(from, a_menu);
    }

    /// <summary>
    /// Takes the menu out. Below the top it goes at once (it is hidden already); on top it is popped,
    /// after the running change if there is one.
    /// </summary>
    public void Remove(Menu a_menu)
    {
        int index = m_stack.LastIndexOf(a_menu);
        if (index < 0)
            return;

        if (index < m_stack.Count - 1)
        {
            m_stack.RemoveAt(index);
            DestroyIfOnDemand(a_menu);
        }
        else if (IsTransitioning)
        {
            if (!m_pendingRemovals.Contains(a_menu))
                m_pendingRemovals.Add(a_menu);
        }
        else
        {
            Pop();
        }
    }

    private void Run(Menu a_from, Menu a_to)
    {
        Transition outTransition;
        Transition inTransition;
        Menu.Transition(a_from, a_to, out outTransition, out inTransition);

        if (outTransition != null)
        {
            outTransition.Hide = true;
            m_running.Add(outTransition);
        }

        if (inTransition != null && inTransition.Menu != null)
        {
            inTransition.Hide = false;
            m_running.Add(inTransition);
        }
    }

    #endregion

    /// <summary>
    /// Advances the running changes; a menu whose time is up is told its animation finished.
    /// </summary>
    public void Update(float a_deltaTime)
    {
        for (int i = 0; i < m_running.Count; ++i)
        {
            m_running[i].Elapsed += a_deltaTime;
        }

        for (int i = 0; i < m_running.Count; ++i)
        {
            Transition transition = m_running[i];
            if (transition.Elapsed < transition.Duration)
                continue;

            m_running.RemoveAt(i--);
            Menu menu = transition.Menu;
            if (menu == null)
                continue;

            menu.SetAnimatingFinished(transition.Hide);
            if (transition.Hide && !m_stack.Contains(menu))
                DestroyIfOnDemand(menu);
        }

        if (m_running.Count == 0 && m_pendingRemovals.Count > 0)
        {
            Menu menu = m_pendingRemovals[0];
            m_pendingRemovals.RemoveAt(0);
            Remove(menu);
        }
    }

    private static void DestroyIfOnDemand(Menu a_menu)
    {
        if (a_menu != null && a_menu.InstantiatedOnDemand)
            Object.Destroy(a_menu.gameObject);
    }
}
