/// <summary>
/// Base customisation state that keeps the UICustomisation passed to Init so subclasses can reach
/// the screen.
/// </summary>
public class UICustomisationState : SimpleState
{
    private UICustomisation m_uiCustomisation;

    public UICustomisation UICustomisation
    {
        get
        {
            return this.m_uiCustomisation;
        }
    }

    public void Init(UICustomisation a_uiCustomisation)
    {
        this.m_uiCustomisation = a_uiCustomisation;
    }
}
