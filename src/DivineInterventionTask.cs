/*
 * Marks every active die that shows the lowest face value and waits for the player to confirm,
 * using the roller owned by the running dice roll task. A temporary selectable is created, added
 * to the roller's group and set as its waiting selectable; OnStop removes and destroys it again.
 * BeginReroll is passed as the callback to UpdateDiceRollerMarkings. It blocks selection, rerolls,
 * and hands the result to the dice roll task's OnRollComplete with EndAction, so this action ends
 * when that task finishes with the roll.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Name("Divine Intervention")]
[Category("Bespoke")]
public class DivineInterventionTask : ActionTask
{
    private DiceRollTask DiceRollTask { get { return DiceRollTask.RunningTask; } }

    protected override void OnExecute()
    {
        GameObject selectableGO = new GameObject("Divine Intervention Selectable");
        UISelectable selectable = selectableGO.AddComponent<UISelectable>();
        selectable.InheritText = false;

        var diceRollTask = DiceRollTask;
        var diceRoller = diceRollTask.Roller;

        diceRoller.SelectableGroup.Add(selectable);
        diceRoller.WaitingSelectable = selectable;

        // Starting at int.MaxValue means the first die always lowers it. With no active dice it
        // stays at int.MaxValue and the next loop marks nothing.
        int minimumRoll = int.MaxValue;

        foreach (var die in diceRoller.ActiveDice)
        {
            int roll = die.GetSideValue(Vector3.up);
            if(roll < minimumRoll)
            {
                minimumRoll = roll;
            }
        }

        // The second pass marks every die equal to the minimum, so ties are all rerolled; for
        // example, faces 3, 1, 1 mark both 1s and leave the 3 unused.
        foreach (var die in diceRoller.ActiveDice)
        {
            bool isUse = die.GetSideValue(Vector3.up) == minimumRoll;
            die.Marked = die.Use = isUse;
        }

        diceRollTask.UpdateDiceRollerMarkings(diceRoller, BeginReroll);

        diceRoller.SetWaiting();
        var selectableGroup = diceRoller.SelectableGroup;
        UISelection.UnlockGroup(selectableGroup);

        // The group is locked and its hovered object pinned only when TrySetGroup reports success;
        // otherwise the group is just left unlocked.
        if (UISelection.TrySetGroup(selectableGroup, true))
        {
            UISelection.LockGroup(selectableGroup, null);
            UISelection.LockHoveredObject(selectableGroup);
        }
    }

    protected override void OnStop()
    {
        var diceRoller = DiceRollTask.Roller;
        diceRoller.SelectableGroup.Remove(diceRoller.WaitingSelectable);
        ObjectUtils.Destroy(diceRoller.WaitingSelectable);
        diceRoller.WaitingSelectable = null;
    }

    private void BeginReroll()
    {
        var diceRollTask = DiceRollTask;
        var diceRoller = diceRollTask.Roller;
        CardCamera.Instance.Remove(CardCamera.Instance.DiceSelectCamera, 0f);

        UISelection.BlockSelection(diceRoller.SelectableGroup);

        diceRollTask.Roll(null, OnRollComplete);
        // Markings are refreshed again with a null callback, unlike the BeginReroll callback given
        // in OnExecute.
        diceRollTask.UpdateDiceRollerMarkings(diceRoller, null);
    }

    private void OnRollComplete(int a_result)
    {
        DiceRollTask.OnRollComplete(a_result, EndAction);
    }
}
