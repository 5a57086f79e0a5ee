using System;

namespace Fentera.Data
{
	/// <summary>
	/// Saved state of an encounter card: how often it was played, whether it is revealed, its
	/// repeat state (EncounterCard.RepeatableStateType as an int) and its display flags.
	/// </summary>
	[Serializable]
	public class EncounterCardData : CardData
	{
		public int ActivationCount;

		public bool Revealed;

		public int Repeatable;

		public bool HideToken;

		public bool HideShard;

		public bool DiscardOnComplete;

		public bool IsAdvancementCard;

		public EncounterCardData()
		{
		}

		/// <summary>
		/// Copies the card state of a_data, and the encounter state too when a_data is encounter
		/// card data.
		/// </summary>
		public EncounterCardData(CardData a_data)
			: base(a_data)
		{
			EncounterCardData encounterData = a_data as EncounterCardData;
			if (encounterData != null)
			{
				ActivationCount = encounterData.ActivationCount;
				Revealed = encounterData.Revealed;
				Repeatable = encounterData.Repeatable;
				HideToken = encounterData.HideToken;
				HideShard = encounterData.HideShard;
				DiscardOnComplete = encounterData.DiscardOnComplete;
				IsAdvancementCard = encounterData.IsAdvancementCard;
			}
		}
	}
}
