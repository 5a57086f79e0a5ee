/*
 * Shows a badge (a sprite plus a label) for a companion card's disabled state. It stays current by
 * subscribing to the card's OnDisabledUpdated event in SetCard and unsubscribing in OnFree.
 */
using UnityEngine;

public class CompanionDisabledCardTemplateComponent : CardTemplateComponent
{
    [SerializeField]
    private UILabel m_label;

    [SerializeField]
    private UISprite m_sprite;

    public override void SetCard(Card a_card)
    {
        CompanionCard companionCard = a_card as CompanionCard;
        if (companionCard != null)
        {
            companionCard.OnDisabledUpdated += this.OnDisabledUpdate;
        }
        // Also called for a card that is not a companion. It then receives null, which hides the
        // badge.
        this.OnDisabledUpdate(companionCard);
    }

    protected override void OnFree(Card a_card)
    {
        CompanionCard companionCard = a_card as CompanionCard;
        if (companionCard != null)
        {
            companionCard.OnDisabledUpdated -= this.OnDisabledUpdate;
        }
        // Passing null clears the text and hides the badge for the next card.
        this.OnDisabledUpdate(null);
    }

    private void OnDisabledUpdate(CompanionCard a_card)
    {
        // A positive DisabledCounter shows "?" and takes priority. Otherwise positive
        // DisabledSteps shows the number, so 3 steps shows "3". Any other case leaves the text
        // empty, which hides both the sprite and the label.
        string badgeText = string.Empty;
        if (a_card != null)
        {
            if (a_card.DisabledCounter > 0)
            {
                badgeText = "?";
            }
            else if (a_card.DisabledSteps > 0)
            {
                badgeText = a_card.DisabledSteps.ToString();
            }
        }
        bool showBadge = !string.IsNullOrEmpty(badgeText);
        this.m_sprite.enabled = showBadge;
        this.m_label.enabled = showBadge;
        this.m_label.text = badgeText;
    }
}
