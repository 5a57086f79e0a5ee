/*
 * Shows a trial card's difficulty as a one-based number in the "#DIFF" text colour, and hides this
 * component's GameObject for any other card.
 */
using UnityEngine;

public class CardInfoTrialDifficulty : CardInfoComponent
{
    [SerializeField]
    private UILabel m_label;

    public override void SetCard(Card a_card, CardInfoPanel a_cardInfoPanel)
    {
        TrialCard trialCard = a_card as TrialCard;
        if (trialCard != null)
        {
            gameObject.SetActive(true);
            m_label.color = UI2D.Instance.ColourScheme.GetTextColour("#DIFF").Value;
            // Adds 1 to the stored difficulty: a difficulty of 0 shows "1".
            m_label.text = (trialCard.Trial.Difficulty + 1).ToString();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
