/*
 * Changes how many dice the currently running dice roll uses, gathering extra dice for a positive
 * m_amount and removing dice for a negative one. With no roll running, it just ends.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Modify Dice Count")]
[Category("Dice")]
public class ModifyDiceCountTask : ActionTask
{
    [BlackboardOnly]
    public BBParameter<int> m_amount = new BBParameter<int>();
    
    protected override void OnExecute()
    {
        DiceRollTask task = DiceRollTask.RunningTask;

        if (task != null)
        {
            // The sign picks the direction: 2 gathers two dice and -3 removes three. 0 goes to the
            // removal branch, whose loop then runs zero times.
            int amount = (int)m_amount;
            
            if (amount > 0)
            {
                for (int i = 0; i < amount; i++)
                {
                    task.Roller.AddDieToGather();
                }
            }
            else
            {
                for (int i = 0; i < Mathf.Abs(amount); i++)
                {
                    task.Roller.RemoveDie();
                }
            }
        }

        EndAction();
    }
}
