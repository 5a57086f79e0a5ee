/// <summary>
/// The player's defence stats: one per kind of defensive equipment, and their total.
/// </summary>
public enum DefenceType
{
    Armour,
    Helm,
    Shield,
    Rings,
    Total
}
