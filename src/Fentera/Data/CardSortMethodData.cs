using System;

namespace Fentera.Data
{
	/// <summary>
	/// Saved settings of a card's sort method (CardSortMethod.Save). The subclass tells which sort
	/// method CardSortMethod.Load adds back to the card.
	/// </summary>
	[Serializable]
	public abstract class CardSortMethodData
	{
	}
}
