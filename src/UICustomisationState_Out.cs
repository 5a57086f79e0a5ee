/// <summary>
/// Exit state that adds nothing to the base customisation state.
/// </summary>
public class UICustomisationState_Out : UICustomisationState
{

}
