/*
 * Shows the player's companion health on a label. OnEnable blanks the label and caches the
 * companion card's stats. Update then rewrites the label every frame while stats are cached.
 */
using UnityEngine;

/*
 *	@brief Persistent companion health UI on screen
 */
public class PersistentCompanionHealthPanel : MonoBehaviour
{
	[SerializeField]
	private Transition m_transition;

	[SerializeField]
	private UILabel m_healthLabel;

	private CompanionStats m_companionStats;

	public Transition Transition
	{
		get
		{
			return m_transition;
		}
	}

	private void OnEnable()
	{
		m_healthLabel.text = string.Empty;
		Player instance = Player.Instance;
		// m_companionStats is not cleared here, so stats cached by an earlier enable keep updating
		// the label.
		if (!(instance == null))
		{
			CompanionCard companionCard = instance.CompanionCard;
			if (!(companionCard == null))
			{
				m_companionStats = companionCard.Stats;
			}
		}
	}

	private void Update()
	{
		if (m_companionStats != null)
		{
			m_healthLabel.text = m_companionStats.Health.Get().ToString();
		}
	}
}
