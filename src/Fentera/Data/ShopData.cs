using System;

namespace Fentera.Data
{
	/// <summary>
	/// Saved shop state of a challenge. The challenge keeps its own copy and saves a copy of it.
	/// </summary>
	[Serializable]
	public class ShopData
	{
		public ShopData()
		{
		}

		public ShopData(ShopData a_data)
		{
		}
	}
}
