/// <summary>
/// An entry of the encounter table: the card data of an encounter card that an encounter token
/// names.
/// </summary>
public class EncounterCardEntry : Fentera.Data.CardData
{
}
