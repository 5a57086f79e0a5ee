/*
 * Chains pendulum callbacks: hide the current result, show the blackboard result, then store it on
 * the running pendulum task and end.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Pendulum Result")]
[Category("Pendulum")]
public class PendulumResultTask : ActionTask
{
    [SerializeField]
    [HideInInspector]
    public BBParameter<ChanceType> m_result;

    protected override void OnExecute()
    {
        HideResult();
    }

    private void HideResult()
    {
        Pendulum pendulum = CardTable.Instance.Pendulum;
        pendulum.HideResult(ShowResult);
    }

    private void ShowResult()
    {
        Pendulum pendulum = CardTable.Instance.Pendulum;
        pendulum.ShowResult(m_result.value, OnComplete);
    }

    private void OnComplete()
    {
        // m_result is read again here, so the stored value is the one current at completion.
        PendulumTask.RunningTask.Result = m_result.value;
        EndAction();
    }
}
