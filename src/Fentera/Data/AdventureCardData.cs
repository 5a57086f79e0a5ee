using System;

namespace Fentera.Data
{
	/// <summary>
	/// Saved state of an adventure card. It holds the card state only; the adventure's own state
	/// is saved apart from it.
	/// </summary>
	[Serializable]
	public class AdventureCardData : CardData
	{
		public AdventureCardData()
		{
		}

		public AdventureCardData(CardData a_data)
			: base(a_data)
		{
		}
	}
}
