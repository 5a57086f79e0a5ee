/// <summary>
/// Gives the same UICustomisation to every state it holds by calling each state's Init.
/// </summary>
public class UICustomisationStateMachine : SimpleStateMachine<UICustomisationState>
{
    public void Init(UICustomisation a_uiCustomisation)
    {
        foreach (var s in States)
        {
            s.Init(a_uiCustomisation);
        }
    }
}
