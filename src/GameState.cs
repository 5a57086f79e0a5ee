/*
 * Abstract base for game states, where public Enter and Exit each forward to an abstract hook that
 * subclasses must implement. It also holds a settable BlockInput flag, and CanTimeScaleChange
 * returns true unless a subclass overrides it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public abstract class GameState : MonoBehaviour
{
    bool m_blockInput;

    public virtual bool CanTimeScaleChange
    {
        get
        {
            return true;
        }
    }

    public bool BlockInput { get => m_blockInput; set => m_blockInput = value; }

    public void Enter()
    {
        OnEnter();
    }

    public void Exit()
    {
        OnExit();
    }

    protected abstract void OnEnter();

    protected abstract void OnExit();

}
