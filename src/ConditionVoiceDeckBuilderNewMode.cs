/*
 * Passes when the active voice line's only parameter is a deck builder mode of the subclass chosen
 * by m_mode.
 */
using UnityEngine;

//================================================================================

public class ConditionVoiceDeckBuilderNewMode : Condition
{
	/// <summary>
	/// Each value maps to one DeckBuilderMode subclass in Check; a value with no case there makes
	/// Check throw NotSupportedException.
	/// </summary>
	public enum Mode
	{
		Encounters,
		Equipment,
		Companion,
		Loadout
	}

	[SerializeField]
	private Mode m_mode = Mode.Encounters;
	
	public override bool Check()
	{
		// check that we have 1 parameter
		object[] a_params = Voice.Instance.ActiveParams;
		if (a_params == null || a_params.Length != 1)
		{
			return false;
		}

		// check if parameter is a deck builder mode
		DeckBuilderMode a_deckBuilderMode = a_params[0] as DeckBuilderMode;
		if (a_deckBuilderMode == null)
		{
			return false;
		}

		// check mode
		switch (m_mode)
		{
		case Mode.Encounters:
			return a_deckBuilderMode is EncounterDeckBuilderMode;
		case Mode.Equipment:
			return a_deckBuilderMode is EquipmentDeckBuilderMode;
		case Mode.Companion:
			return a_deckBuilderMode is CompanionDeckBuilderMode;
		case Mode.Loadout:
			return a_deckBuilderMode is LoadoutDeckBuilderMode;
		default:
			throw new System.NotSupportedException();
		}
	}
}
