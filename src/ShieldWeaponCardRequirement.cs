/// <summary>
/// Passes whenever the player's inventory can equip a shield, whatever card is checked.
/// </summary>
public class ShieldWeaponCardRequirement : CardRequirement
{
    public override bool Check( Card a_card )
    {
        return Inventory.CanEquipShield( Player.Instance.InventoryData );
    }
}
