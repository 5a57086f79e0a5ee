/*
 * Marks every active die showing a 2 or a 5 for reroll and waits for the player to confirm or
 * cancel, using the roller of the running dice roll task. A temporary selectable carrying title
 * and cancel text becomes the roller's waiting selectable, and OnStop removes and destroys it.
 * BeginReroll is given as the markings callback: it blocks selection, rerolls, and lets the dice
 * roll task end this action once the roll completes. OnCancelled instead unmarks all dice, sets
 * the roller back to ready and ends the action without rerolling.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Name("Gambler's Hood")]
[Category("Bespoke")]
public class GamblersHoodTask : ActionTask
{
    [SerializeField, HideInInspector]
    public StringLink m_title = new StringLink();
    [SerializeField, HideInInspector]
    public StringLink m_cancel = new StringLink();

    private DiceRollTask DiceRollTask { get { return DiceRollTask.RunningTask; } }

    protected override void OnExecute()
    {
        GameObject selectableGO = new GameObject("Gambler's Hood Selectable");
        UISelectable selectable = selectableGO.AddComponent<UISelectable>();
        selectable.ContextStringLibrary = (ownerSystem as IStringLibraryOwner).StringLibrary;
        selectable.TitleContextText = m_title;
        selectable.CancelContextText = m_cancel;
        selectable.InheritText = false;

        var diceRollTask = DiceRollTask;
        var diceRoller = diceRollTask.Roller;
        diceRoller.SelectableGroup.Add(selectable);
        diceRoller.WaitingSelectable = selectable;
        diceRoller.SetWaiting();

        foreach (var die in diceRoller.ActiveDice)
        {
            int roll = die.GetSideValue(Vector3.up);
            // The faces are fixed values; for example, dice showing 2, 4 and 5 mark the first and
            // third, and if no die matches, none are marked.
            bool isUse = roll == 2 || roll == 5;
            die.Marked = die.Use = isUse;
        }

        selectable.CancelAction = OnCancelled;
        diceRollTask.UpdateDiceRollerMarkings(diceRoller, BeginReroll);

        var selectableGroup = diceRoller.SelectableGroup;
        UISelection.UnlockGroup(selectableGroup);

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

    private void OnCancelled(UISelectable a_selectable)
    {
        var diceRoller = DiceRollTask.Roller;
        diceRoller.SetReady();

        // Clearing Use as well as Marked, and then refreshing the markings with a null callback,
        // leaves no die flagged for reroll.
        foreach(var die in diceRoller.ActiveDice)
        {
            die.Marked = die.Use = false;
        }

        DiceRollTask.UpdateDiceRollerMarkings(diceRoller, null);

        var selectableGroup = diceRoller.SelectableGroup;
        UISelection.BlockSelection(selectableGroup);
        EndAction();
    }

    private void BeginReroll()
    {
        var diceRollTask = DiceRollTask;
        var diceRoller = diceRollTask.Roller;
        CardCamera.Instance.Remove(CardCamera.Instance.DiceSelectCamera, 0f);

        UISelection.BlockSelection(diceRoller.SelectableGroup);

        diceRollTask.Roll(null, OnRollComplete);
        diceRollTask.UpdateDiceRollerMarkings(diceRoller, null);
    }

    private void OnRollComplete(int a_result)
    {
        // The dice roll task receives the result together with EndAction, so this action finishes
        // when that task does.
        DiceRollTask.OnRollComplete(a_result, EndAction);
    }
}
