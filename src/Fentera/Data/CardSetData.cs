using System;
using System.Collections.Generic;

namespace Fentera.Data
{
	/// <summary>
	/// Saved cards of a card set, one CardData per card.
	/// </summary>
	[Serializable]
	public class CardSetData
	{
		public List<CardData> CardData = new List<CardData>();
	}
}
