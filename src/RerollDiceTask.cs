/*
 * Sets MarkLocked on each active die of the running DiceRollTask whose upward face value appears
 * in m_sides, then ends at once.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Reroll Dice")]
[Category("Dice")]
public class RerollDiceTask : ActionTask 
{
  [SerializeField]
  [HideInInspector]
  public List<int> m_sides = new List<int>();

  protected override void OnExecute()
  {
    DiceRollTask task = DiceRollTask.RunningTask;
    foreach (Die die in task.Roller.ActiveDice)
    {
      if (m_sides.Contains(die.GetSideValue(UnityEngine.Vector3.up)))
        die.MarkLocked = true;
    }

    EndAction();
  }
}
