/// <summary>
/// Entry state that moves straight on to the summary state once entered.
/// </summary>
public class UICustomisationState_In : UICustomisationState
{
    protected override void TransitionIn()
    {
        base.TransitionIn();
    }

    protected override void OnEnter()
    {
        UICustomisation.SetActiveState<UICustomisationState_Summary>();
    }
}
