/// <summary>
/// The inventory while it is closed: the state it starts in and returns to.
/// </summary>
public class UIInventoryState_Closed : UIInventoryState
{
}
