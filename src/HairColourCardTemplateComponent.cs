/*
 * For customisation cards, shows either the coloured or the uncoloured hair container depending on
 * whether the card's style set has colour. It also tints m_topSprite from the card's display
 * colour index. OnColourChanged keeps the tint current, and OnFree unsubscribes.
 */
using UnityEngine;

public class HairColourCardTemplateComponent : CardTemplateComponent
{
    [SerializeField]
    private GameObject m_colouredHairContainer;

    [SerializeField]
    private GameObject m_uncolouredHairContainer;

    [SerializeField]
    private UITexture m_topSprite;

    /// <summary>
    /// Bound card. HandleOnColourChanged reads its colour index, so it must be set before the
    /// handler runs.
    /// </summary>
    private CustomisationCard m_card;

    public override void SetCard(Card a_card)
    {
        CustomisationCard customisationCard = a_card as CustomisationCard;
        if (customisationCard != null)
        {
            m_card = customisationCard;
            // Removing before adding keeps a second SetCard for the same card from adding the
            // handler twice.
            m_card.OnColourChanged -= this.HandleOnColourChanged;
            m_card.OnColourChanged += this.HandleOnColourChanged;

            PlayerStyleSet set = this.GetStyleSet(m_card);
            if (set != null)
            {
                bool hasColour = set.m_hasColour;
                this.m_colouredHairContainer.SetActive(hasColour);
                this.m_uncolouredHairContainer.SetActive(!hasColour);

                // Applies the current colour immediately, but only when a style set was found.
                HandleOnColourChanged();
            }
        }
    }

    private PlayerStyleSet GetStyleSet(CustomisationCard a_card)
    {
        // Uses the player's current gender set when its gender matches the card. Otherwise it
        // loads the set for the card's gender. Returns null when there is no customisation or no
        // set.
        if (Player.Instance.Customisation != null)
        {
            PlayerGenderSet playerGenderSet = Player.Instance.Customisation.GenderSet;
            if (playerGenderSet != null && Player.Instance.Customisation.Gender == a_card.Gender)
            {
                return playerGenderSet.LoadStyleSet(a_card.GenderStyleIndex);
            }
            playerGenderSet = Player.Instance.Customisation.LoadGenderSet(a_card.Gender);
            if (playerGenderSet != null)
            {
                return playerGenderSet.LoadStyleSet(a_card.GenderStyleIndex);
            }
        }
        return null;
    }

    protected override void OnFree(Card a_card)
    {
        CustomisationCard customisationCard = a_card as CustomisationCard;
        if (customisationCard != null)
        {
            customisationCard.OnColourChanged -= this.HandleOnColourChanged;
            this.m_card = null;
        }
        base.OnFree(a_card);
    }

    private void HandleOnColourChanged()
    {
        int colourIndex = m_card.DisplayColourIndex;

        // The card's colour index selects a hair colour definition, whose UIColour tints the
        // sprite.
        HairColourDefinitions.HairColourDefinition hairColourDefinition = Player.Instance.Customisation.GetHairColourForIndex(colourIndex);
        m_topSprite.color = hairColourDefinition.UIColour;
    }
}
