/*
 * Adds the blackboard amount, 1 by default, to the dungeon's pendulum difficulty offset and ends
 * successfully; repeated runs accumulate.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Pendulum Swing Difficulty Offset")]
[Category("Pendulum")]
public class PendulumSwingDifficultyTask : ActionTask
{
    [SerializeField]
    [HideInInspector]
    public BBParameter<int> m_amount = 1;

    protected override void OnExecute()
    {
        base.OnExecute();

        Challenge.Instance.Dungeon.PendulumDifficultyOffset += m_amount;
        EndAction(true);
    }

    protected override string info
    {
        get { return "Offset Swing Difficulty " + m_amount; }
    }
}
