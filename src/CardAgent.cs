/// <summary>
/// Carries a card through an event (the card about to be activated), so listeners can read or
/// replace it.
/// </summary>
public class CardAgent : ValueTypeAgent<Card>
{
}
