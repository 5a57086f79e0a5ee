using UnityEngine;

/// <summary>
/// A state in a state machine.
/// </summary>
public abstract class SimpleState : MonoBehaviour
{ 
    /// <summary>
    /// Base of the states driven by the simple machines. The machines hide and show its GameObject
    /// around Enter and Exit.
    /// </summary>
    public delegate void StateDelegate(SimpleState a_state);

    private bool m_transitioning;

    /// <summary>
    /// Event for exit transition to complete.
    /// </summary>
    public StateDelegate OnStateExit { get; set; }
    /// <summary>
    /// Indicates whether the state is current transitioning.
    /// </summary>
    public bool Transitioning
    {
        get { return m_transitioning; }
    }

    protected virtual void Awake() { }

    private void Update()
    {
        OnUpdate();
    }
    /// <summary>
    /// Enters the state.
    /// </summary>
    public void Enter()
    {
        // Transitioning stays true until TransitionIn or TransitionOut finishes. The base versions
        // finish immediately.
        m_transitioning = true;
        TransitionIn();
    }
    /// <summary>
    /// Exits the state.
    /// </summary>
    public void Exit()
    {
        m_transitioning = true;
        TransitionOut();
    }

    protected virtual void TransitionIn()
    {
        m_transitioning = false;
        OnEnter();
    }
    /// <summary>
    /// Overrides must end by calling OnExit, or the owning machine never moves to the next state.
    /// </summary>
    protected virtual void TransitionOut()
    {
        m_transitioning = false;
        OnExit();
    }

    protected virtual void OnEnter() { }
    /// <summary>
    /// Overrides must call base, or OnStateExit never fires.
    /// </summary>
    protected virtual void OnExit()
    {
        if (OnStateExit != null)
        {
            OnStateExit(this);
        }
    }
    protected virtual void OnUpdate() { }
}
