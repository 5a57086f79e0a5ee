using System;

namespace Fentera.Data
{
	/// <summary>
	/// Saved settings of CardSortMethodEvenlyDistribute.
	/// </summary>
	[Serializable]
	public class CardSortMethodEvenlyDistributeData : CardSortMethodData
	{
		public string GroupId;

		public bool Random;
	}
}
