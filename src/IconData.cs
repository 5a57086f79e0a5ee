/// <summary>
/// What a trait table shows as one icon: a trait's token data at its level, drawn at Scale.
/// </summary>
public class IconData
{
	public TokenData m_tokenData;

	public int m_level;

	public float Scale = 1f;

	public IconData()
	{
	}

	public IconData(Card.CardTrait a_cardTrait, float a_scale)
	{
		m_tokenData = new TokenData(a_cardTrait);
		Scale = a_scale;
	}
}
