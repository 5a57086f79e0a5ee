/// <summary>
/// The inventory screen's states; each gets the inventory before any is entered.
/// </summary>
public class UIInventoryStateMachine : SimpleStackStateMachine<UIInventoryState>
{
    public void Init(UIInventory a_uiInventory)
    {
        foreach (UIInventoryState state in States)
        {
            state.Init(a_uiInventory);
        }
    }
}
