/*
 * Displays a customisation card's warpaint art and tints it with the card's chosen colour. SetCard
 * shows the coloured or uncoloured container depending on whether GenderStyleIndex is
 * non-negative, loads the warpaint textures for that index, and then applies the colours. The
 * card's colour-change event reapplies them until OnFree unsubscribes and clears the textures.
 */
using UnityEngine;

public class WarpaintColourCardTemplateComponent : CardTemplateComponent
{
	[SerializeField] private GameObject m_colouredContainer;
	[SerializeField] private GameObject m_uncolouredContainer;
	[SerializeField] private UITexture m_primaryColourSprite;
	[SerializeField] private UITexture m_secondaryColourSprite;

	[SerializeField] private UITexture m_primaryDisplaySprite;
	[SerializeField] private UITexture m_accentDisplaySprite;

	private CustomisationCard m_card;
	
	public override void SetCard(Card a_card)
	{
		CustomisationCard card = a_card as CustomisationCard;

		if(card != null)
		{
			m_card = card;
			// Removing the handler before adding it keeps a repeated SetCard on the same card from
			// subscribing it twice.
			card.OnColourChanged -= HandleOnColourChanged;
			card.OnColourChanged += HandleOnColourChanged;
			bool isColoured = card.GenderStyleIndex >= 0;
			m_colouredContainer.SetActive(isColoured);
			m_uncolouredContainer.SetActive(!isColoured);

			SetDisplay(card);

			HandleOnColourChanged();
		}
	}

	private void SetDisplay(CustomisationCard a_card)
	{
		PlayerWarpaintSet.WarpaintSetData data = Player.Instance.Customisation.GetWarpaintForIndex(a_card.GenderStyleIndex);
		m_primaryDisplaySprite.mainTexture = data.WarpaintUI;
		m_accentDisplaySprite.mainTexture = data.WarpaintUIAccent;
	}
	
	protected override void OnFree(Card a_card)
	{
		CustomisationCard card = a_card as CustomisationCard;
		if(card != null)
		{
			card.OnColourChanged -= HandleOnColourChanged;
			m_card = null;
		}
		m_primaryDisplaySprite.mainTexture = null;
		m_accentDisplaySprite.mainTexture = null;
		base.OnFree(a_card);
	}

	private void HandleOnColourChanged()
	{
		// Colours come from the card's display colour index, and the same primary and secondary
		// pair tints both the swatch textures and the warpaint art.
		int colorIndex = m_card.DisplayColourIndex;
		WarpaintColourDefinitions.WarpaintColourDefinition definition = Player.Instance.Customisation.GetWarpaintColourForIndex(colorIndex);
		m_primaryColourSprite.color = definition.PrimaryUIColour;
		m_secondaryColourSprite.color = definition.SecondaryUIColour;
		m_primaryDisplaySprite.color = definition.PrimaryUIColour;
		m_accentDisplaySprite.color = definition.SecondaryUIColour;
	}
}
