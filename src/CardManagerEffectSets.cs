/*
 * Maps a card's CardType to the effect set assigned in the inspector for that type. Any type
 * without its own case falls back to the default set.
 */
using UnityEngine;

public class CardManagerEffectSets : MonoBehaviour
{
	#region Properties
	[SerializeField] private EffectSet m_defaultCardEffectSet;
	[SerializeField] private EffectSet m_customisationCardEffectSet;
	[SerializeField] private EffectSet m_encounterCardEffectSet;
	[SerializeField] private EffectSet m_equipmentCardEffectSet;
	[SerializeField] private EffectSet m_gainCardEffectSet;
	[SerializeField] private EffectSet m_painCardEffectSet;
	[SerializeField] private EffectSet m_blessingCardEffectSet;
	[SerializeField] private EffectSet m_curseCardEffectSet;
	[SerializeField] private EffectSet m_spawnerCardEffectSet;
	[SerializeField] private EffectSet m_chanceCardEffectSet;
	[SerializeField] private EffectSet m_utilityCardEffectSet;
	[SerializeField] private EffectSet m_trialCardEffectSet;
	[SerializeField] private EffectSet m_adventureCardEffectSet;
	#endregion

	#region Public Methods
	/// <summary>
	/// Chooses only by CardType and never checks the card's subclass, so a card whose type is
	/// unlisted gets the default set whatever its class.
	/// </summary>
	public EffectSet GetEffectSet( Card a_card )
	{
		switch( a_card.CardType )
		{
			case CardType.Encounter:
			{
				return m_encounterCardEffectSet;
			}
			// Monster and Companion cards share the spawner effect set.
			case CardType.Monster:
			case CardType.Companion:
			{
				return m_spawnerCardEffectSet;
			}
			case CardType.Equipment:
			{
				return m_equipmentCardEffectSet;
			}
			case CardType.Gain:
			{
				return m_gainCardEffectSet;
			}
			case CardType.Pain:
			{
				return m_painCardEffectSet;
			}
			case CardType.Blessing:
			{
				return m_blessingCardEffectSet;
			}
			case CardType.Curse:
			{
				return m_curseCardEffectSet;
			}
			case CardType.Customisation:
			{
				return m_customisationCardEffectSet;
			}
			case CardType.Chance:
			{
				return m_chanceCardEffectSet;
			}
			case CardType.Utility:
			{
				return m_utilityCardEffectSet;
			}
			case CardType.Trial:
			{
				return m_trialCardEffectSet;
			}
			case CardType.Adventure:
			{
				return m_adventureCardEffectSet;
			}
		}
		return m_defaultCardEffectSet;
	}
	#endregion
}
