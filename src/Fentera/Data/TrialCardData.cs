using System;

namespace Fentera.Data
{
	/// <summary>
	/// Saved state of a trial card. The trial itself is saved separately as TrialData.
	/// </summary>
	[Serializable]
	public class TrialCardData : CardData
	{
		public TrialCardData()
		{
		}

		public TrialCardData(CardData a_data) : base(a_data)
		{
		}
	}
}
