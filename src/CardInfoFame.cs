/*
 * For encounter cards, picks the fame icon by joining the base sprite name, "_" and the fame
 * rating, so rating 3 appends "_3". It then writes the fame description with that rating.
 */
using UnityEngine;

public class CardInfoFame : CardInfoComponent
{
	[SerializeField]
	private UISprite m_fameSprite = null;

	[SerializeField]
	private string m_fameIconSpriteName = null;

	[SerializeField]
	private UILabel m_description = null;

	[SerializeField]
	private StringLink m_fameString = null;

	public override void SetCard(Card a_card, CardInfoPanel a_cardInfoPanel)
	{
		var card = a_card as EncounterCard;
		if (card != null)
		{
			m_fameSprite.spriteName = m_fameIconSpriteName + "_" + card.FameRating;

			var library = UIManager.StringLibrary;
			UIUtils.SetLabelText(m_description, m_fameString, library, null, m_fameString, card.FameRating);
		}
	}
}
