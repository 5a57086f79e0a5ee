/// <summary>
/// Passes only for equipment cards whose required fame is met or exceeded by the player's current
/// fame.
/// </summary>
public class FameCardRequirement : CardRequirement
{
    public override bool Check( Card a_card )
    {
        EquipmentCard equipCard = a_card as EquipmentCard;
        if( equipCard == null )
            return false;

        return Player.Instance.Fame.Get() >= equipCard.RequiredFame;
    }
}
