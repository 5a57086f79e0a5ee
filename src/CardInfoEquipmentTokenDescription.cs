/*
 * Fills the unlock-goal panel for cards that can give tokens, or that can give a shard while
 * shards are enabled. The panel shows the goal's description and, for counted goals, a progress or
 * complete line.
 */
using UnityEngine;

public class CardInfoEquipmentTokenDescription : CardInfoComponent
{
	[SerializeField]
	private UILabel m_descriptionLabel = null;

	[SerializeField]
	private UILabel m_requirementsLabel = null;

	[SerializeField, Tooltip("Used when progress text is embedded into the description")]
	private UILabel m_soloDescriptionLabel = null;

	[SerializeField]
	private StringLink m_progressString = null;

	[SerializeField]
	private StringLink m_completeString = null;

	public override void SetCard(Card a_card, CardInfoPanel a_cardInfoPanel)
	{
		// Hidden up front, so unseen cards and cards with no goal to show leave the panel off.
		gameObject.SetActive(false);
		if (m_hideIfUnseen && !Card.IsSeen(a_card, ProfileManager.Instance.Profile))
		{
			gameObject.SetActive(false);
		}
		else if (DisplayGoalProgress(a_card))
		{
			var card = a_card as EquipmentCard;

			var progress = EquipmentStats.GetGoalProgress(card, EquipmentStats.Instance.GetDataForCard(card));

			// A goal whose GoalTime is None has no count to track. Its description goes into the
			// solo label, and the other two labels are blanked.
			if (card.TokenUnlockGoal.GoalTime == EquipmentCard.EquipmentStatType.None)
			{
				m_requirementsLabel.text = string.Empty;

				UIUtils.SetLabelText(m_soloDescriptionLabel, card.TokenUnlockGoal.UnlockDescription, card.StringLibrary);
				m_descriptionLabel.text = string.Empty;
			}
			else
			{
				var amount = (int)card.TokenUnlockGoal.Quantity;
				// For example, progress 5 against a quantity of 5 shows the complete string, while
				// 3 of 5 shows the progress string filled with 3 and 5.
				if (progress >= amount)
				{
					UIUtils.SetLabelText(m_requirementsLabel, m_completeString);
				}
				else
				{
					UIUtils.SetLabelText(m_requirementsLabel, m_progressString, progress, amount);
				}

				UIUtils.SetLabelText(m_descriptionLabel, card.TokenUnlockGoal.UnlockDescription, card.StringLibrary);
				m_soloDescriptionLabel.text = string.Empty;
			}

			gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Token-giving cards always qualify; otherwise a shard check is done, and only while shards
	/// are enabled.
	/// </summary>
	private bool DisplayGoalProgress(Card a_card)
	{
		if (a_card.CanGiveTokens)
		{
			return true;
		}

		if (!ShardManager.DISABLE_SHARDS)
		{
			if (ShardManager.CanGiveShard(a_card, ProfileManager.Instance.Profile))
			{
				return true;
			}
		}

		return false;
	}
}
