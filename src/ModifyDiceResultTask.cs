/*
 * Adds m_amount, which may be negative, to the Result of the running dice roll task, then ends
 * immediately.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Modify Dice Result")]
[Category("Dice")]
public class ModifyDiceResultTask : ActionTask
{
    [BlackboardOnly]
    public BBParameter<int> m_amount = new BBParameter<int>();
    protected override void OnExecute()
    {
        DiceRollTask task = DiceRollTask.RunningTask;

        task.Result += (int)m_amount;

        // Reads the FloatAgent's current value, combines it with m_modifier as m_operation
        // selects, applies m_rounding, and writes the result back. With no agent component it
        // changes nothing, and it ends with success either way.
        EndAction();
    }
}
