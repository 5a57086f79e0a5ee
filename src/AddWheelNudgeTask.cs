/*
 * Action that grants extra nudges to the WheelOfFortune component on the deck manager's wheel-spin
 * container, adding the blackboard amount (default 1) to its remaining count and ending at once.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;


[Name("Add Wheel Nudge")]
[Category("Wheel")]
public class AddWheelNudgeTask : ActionTask
{
    [SerializeField, HideInInspector]
    public BBParameter<int> m_amount = 1;

    // Task overrides

    protected override void OnExecute()
    {
        CardContainer wheelSpinContainer = DeckManager.Instance.WheelSpinContainer;
        WheelOfFortune wheelOfFortune = wheelSpinContainer.GetComponent<WheelOfFortune>()
                                                          ;
        // The amount is added, not set: 2 nudges left plus an amount of 1 gives 3.
        wheelOfFortune.NudgesLeft += m_amount.value;

        EndAction();
    }

    protected override string info => "Add Wheel Nudge\n(while mini-game is running)";
}
