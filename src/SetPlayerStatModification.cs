using ParadoxNotion.Design;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// Abstract stat modify task for Fi
/// </summary>
/// <typeparam name="T">value type</typeparam>
public abstract class SetPlayerStatModification<T> : ModifyNumberAgentTask<StatModification<T>>
{
    [SerializeField]
    [HideInInspector]
    public Operation m_operation;

    [SerializeField]
    [HideInInspector]
    public Rounding m_rounding;

    /// <summary>
    /// Always a float, so int stats can be multiplied by a fraction before rounding.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public BBParameter<float> m_modifier = new BBParameter<float>();

    protected override void OnExecute()
    {
        // With no agent nothing changes, but the action still reports success.
        if (agentObject != null)
        {
            // The result replaces Diff, so running the task again operates on the previous result
            // rather than on an original value.
            agentObject.Diff = Modify(agentObject);
        }
        EndAction(true);
    }

    /// <summary>
    /// Modify the target
    /// </summary>
    /// <param name="a_agent">agent</param>
    /// <returns>result</returns>
    private T Modify(StatModification<T> a_agent)
    {
        return DoOperation(a_agent.Diff);
    }

    /// <summary>
    /// Performs the operation
    /// </summary>
    /// <param name="a_value">value</param>
    /// <returns>new value</returns>
    protected abstract T DoOperation(T a_value);
}
