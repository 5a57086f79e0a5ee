/*
 * Customisation state whose transition hooks only call the base class; Back switches the screen to
 * the summary state.
 */
using UnityEngine;

public class UICustomisationState_Choose : UICustomisationState
{
    protected override void TransitionIn()
    {
        base.TransitionIn();
    }

    protected override void OnEnter()
    {
    }

    protected override void TransitionOut()
    {
        base.TransitionOut();
    }

    private void ChangeCustomisation(CustomisationCard a_card)
    {
    }

    private void Back()
    {
        UICustomisation.SetActiveState<UICustomisationState_Summary>();
    }
}
