using System;

namespace Fentera.Data
{
	/// <summary>
	/// What one adventure run has achieved, kept with the adventure while it runs and added to the
	/// challenge's completed adventures when it ends.
	/// </summary>
	[Serializable]
	public class AdventureTrackingData
	{
		public int CompletedOptionalTrialsCount;

		public AdventureTrackingData()
		{
		}

		public AdventureTrackingData(AdventureTrackingData a_data)
		{
			CompletedOptionalTrialsCount = a_data.CompletedOptionalTrialsCount;
		}
	}
}
