using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Generic stack-based state machine controller.
/// </summary>
/// <typeparam name="T">The state type.</typeparam>
public abstract class SimpleStackStateMachine<T> : MonoBehaviour where T : SimpleState
{
    #region fields
    [SerializeField]
    private T[] m_states;

    private T m_activeState;
    private T m_nextState;

    private Stack<T> m_stack = new Stack<T>();
    #endregion

    #region properties
    /// <summary>
    /// States array.
    /// </summary>
    public T[] States
    {
        get { return m_states; }
    }
    /// <summary>
    /// The current active state.
    /// </summary>
    public SimpleState ActiveState
    {
        get { return m_activeState; }
    }
    #endregion

    #region methods
    private void Awake()
    {
        // Every state starts hidden. One only appears on the first Push.
        foreach (T state in m_states)
        {
            state.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Sets active state like "pushing" a state.
    /// </summary>
    /// <typeparam name="T1">The state type.</typeparam>
    public void Push<T1>() where T1 : T
    {
        T state;
        m_nextState = state = GetState<T1>();
        // Pushing the state already on top is ignored. The same state may still appear deeper in
        // the stack.
        if (m_stack.Count == 0 || m_stack.Peek() != state)
        {
            m_stack.Push(state);
            UpdateState();
        }
    }
    /// <summary>
    /// Pops the previous state off the stack.
    /// </summary>
    public void Pop()
    {
        // The stack must hold at least two entries, because UpdateState peeks at the new top.
        m_stack.Pop();
        UpdateState();
    }
    /// <summary>
    /// Pop the stack until we reach a state of th specified type.
    /// </summary>
    public void PopTo<T1>() where T1 : T
    {
        // With no matching state the stack is left untouched and no transition happens. If the top
        // already matches, that state exits and is re-entered.
        if (!m_stack.Any(s => s is T1))
        {
            return;
        }
        while (m_stack.Count > 0 && !(m_stack.Peek() is T1))
        {
            m_stack.Pop();
        }
        UpdateState();
    }
    private T GetState<T1>() where T1 : T
    {
        foreach (T state in m_states)
        {
            if (state is T1)
            {
                return state;
            }
        }
        return null;
    }
    private void UpdateState()
    {
        m_nextState = m_stack.Peek();

        if (m_activeState != null)
        {
            // Subscribes before Exit because the base exit completes synchronously and raises
            // OnStateExit at once.
            m_activeState.OnStateExit += OnActiveStateExited;
            m_activeState.Exit();
        }
        else
        {
            GoToNextState();
        }
    }
    private void GoToNextState()
    {
        m_activeState = m_nextState;
        m_nextState = null;

        m_activeState.gameObject.SetActive(true);
        m_activeState.Enter();
    }

    private void OnActiveStateExited(SimpleState a_state)
    {
        a_state.OnStateExit -= OnActiveStateExited;
        a_state.gameObject.SetActive(false);

        if (m_nextState != null)
        {
            GoToNextState();
        }
    }
    #endregion
}
