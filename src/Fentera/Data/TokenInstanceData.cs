using System;

namespace Fentera.Data
{
	/// <summary>
	/// Saved state of one token instance in the token bowl. A BowlIndex of -1 means the token has
	/// no place in the bowl yet.
	/// </summary>
	[Serializable]
	public class TokenInstanceData
	{
		public int BowlIndex = -1;
	}
}
