/// <summary>
/// A state of the boss loadout screen, with the screen it belongs to.
/// </summary>
public class UIBossLoadoutState : SimpleState
{
    private UIBossLoadout m_loadout;

    public UIBossLoadout Loadout
    {
        get { return m_loadout; }
    }

    public void Init(UIBossLoadout a_loadout)
    {
        m_loadout = a_loadout;
    }

    /// <summary>
    /// Called on every state each time the screen opens.
    /// </summary>
    public virtual void OnOpen()
    {
    }
}
