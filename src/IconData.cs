/// <summary>
/// What a trait table shows as one icon: a card trait, drawn at Scale.
/// </summary>
public class IconData
{
	public Card.CardTrait CardTrait;

	public float Scale = 1f;

	public IconData()
	{
	}

	public IconData(Card.CardTrait a_cardTrait, float a_scale)
	{
		CardTrait = a_cardTrait;
		Scale = a_scale;
	}
}
