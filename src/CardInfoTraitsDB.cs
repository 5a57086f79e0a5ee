/*
 * Extends the trait table with no trait cap, tints the icon of CardManager's high-score trait with
 * the "#PTS" text colour, and destroys a held fame widget whenever the table is cleared.
 */
using UnityEngine;

public class CardInfoTraitsDB : CardInfoTraits
{
    [SerializeField]
    private CardInfoFame m_famePrefab;

    private CardInfoFame m_fame;

    protected override void OnClear()
    {
        if (m_fame != null)
        {
            DestroyImmediate(m_fame.gameObject);
            m_fame = null;
        }
    }

    protected override int GetLimit(Card a_card)
    {
        // Returning 0 lifts the equipment cap of the base class, so every trait GetCardTraits
        // yields is shown.
        return 0;
    }

    protected override void OnDisplayTrait(Card.CardTrait a_trait, CardInfoTrait a_cardInfoTrait)
    {
        base.OnDisplayTrait(a_trait, a_cardInfoTrait);

        // Only the widget for the high-score trait is recoloured; others keep the prefab's colour.
        if (a_trait == CardManager.Instance.HighScoreCardTrait)
        {
            a_cardInfoTrait.TraitIcon.SetIconColour(UI2D.Instance.ColourScheme.GetTextColour("#PTS").Value);
        }
    }
}
