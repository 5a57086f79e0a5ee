/*
 * Adds m_amount, which may be negative, to the RollCount of the running dice roll task, then ends
 * at once.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Modify Dice Reroll Count")]
[Category("Dice")]
public class ModifyDiceRerollCountTask : ActionTask
{
    [BlackboardOnly]
    public BBParameter<int> m_amount = new BBParameter<int>();
    protected override void OnExecute()
    {
        DiceRollTask task = DiceRollTask.RunningTask;

        task.RollCount += (int)m_amount;

        EndAction();
    }
}
