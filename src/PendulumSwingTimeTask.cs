/*
 * Adds the blackboard amount, 1.0 by default, to the dungeon's pendulum swing time offset and ends
 * successfully; repeated runs accumulate.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Pendulum Swing Time Offset")]
[Category("Pendulum")]
public class PendulumSwingTimeTask : ActionTask
{
    [SerializeField]
    [HideInInspector]
    public BBParameter<float> m_amount = 1.0f;

    protected override void OnExecute()
    {
        base.OnExecute();

        Challenge.Instance.Dungeon.PendulumTimeOffset += m_amount;
        EndAction(true);
    }

    protected override string info
    {
        get { return "Offset Swing Time " + m_amount; }
    }
}
