/*
 * Keeps one active state out of a serialized array and switches states with an exit-then-enter
 * handshake. Awake deactivates every state. SetActiveState picks the next state; if one is already
 * active, it waits for that state to report its exit, and OnActiveStateExited then deactivates the
 * old state and enters the new one. A state that finishes its exit later delays the switch until
 * it raises OnStateExit.
 */
using UnityEngine;

/// <summary>
/// Generic state machine controller.
/// </summary>
/// <typeparam name="T">The state type.</typeparam>
public abstract class SimpleStateMachine<T> : MonoBehaviour where T : SimpleState
{
    #region fields
    [SerializeField]
    private T[] m_states;

    private T m_activeState;
    private T m_nextState;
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
        foreach (T state in m_states)
        {
            state.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Sets the current active state.
    /// </summary>
    /// <typeparam name="T1">The state type.</typeparam>
    public void SetActiveState<T1>() where T1 : T
    {
        // Only the first state in the array that is a T1 is used.
        foreach (T state in m_states)
        {
            if (state is T1)
            {
                m_nextState = state;
                break;
            }
        }

        if (m_activeState != null)
        {
            // The handler is attached before Exit because Exit can raise OnStateExit at once, as
            // SimpleState's default TransitionOut does.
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

    /// <summary>
    /// Unsubscribes first so that a later exit of the same state does not run this handler twice.
    /// </summary>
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
