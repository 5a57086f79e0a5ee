/// <summary>
/// The card trait that a trait icon stands for.
/// </summary>
public class TokenData
{
	public Card.CardTrait CardTrait;

	public TokenData(Card.CardTrait a_cardTrait)
	{
		CardTrait = a_cardTrait;
	}
}
