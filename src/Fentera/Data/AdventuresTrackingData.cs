using System;
using System.Collections.Generic;

namespace Fentera.Data
{
	/// <summary>
	/// The tracking data of every adventure completed in a challenge, oldest first.
	/// </summary>
	[Serializable]
	public class AdventuresTrackingData
	{
		public List<AdventureTrackingData> CompletedAdventures = new List<AdventureTrackingData>();

		public AdventuresTrackingData()
		{
		}

		/// <summary>
		/// Deep copy: every entry is copied, so the copy and the original never share an entry.
		/// </summary>
		public AdventuresTrackingData(AdventuresTrackingData a_data)
		{
			for (int i = 0; i < a_data.CompletedAdventures.Count; ++i)
			{
				CompletedAdventures.Add(new AdventureTrackingData(a_data.CompletedAdventures[i]));
			}
		}
	}
}
