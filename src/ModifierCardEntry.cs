/// <summary>
/// An entry of the modifier table: the card data of a modifier card that a curse token names.
/// </summary>
public class ModifierCardEntry : Fentera.Data.CardData
{
}
