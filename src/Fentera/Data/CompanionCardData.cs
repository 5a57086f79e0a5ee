using System;

namespace Fentera.Data
{
	/// <summary>
	/// Saved state of a companion card: the card data plus the companion's health and how long it
	/// stays disabled.
	/// </summary>
	[Serializable]
	public class CompanionCardData : CardData
	{
		public CompanionStats.Data StatsData;

		public int DisabledSteps;

		public int DisabledCounter;

		public CompanionCardData()
		{
		}

		public CompanionCardData(CardData a_data) : base(a_data)
		{
			CompanionCardData companionData = a_data as CompanionCardData;
			if (companionData != null)
			{
				StatsData = companionData.StatsData;
				DisabledSteps = companionData.DisabledSteps;
				DisabledCounter = companionData.DisabledCounter;
			}
		}
	}
}
