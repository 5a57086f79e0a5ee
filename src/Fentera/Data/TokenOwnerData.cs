using System;

namespace Fentera.Data
{
	/// <summary>
	/// A token in the running save's token bowl: the id of the token and its instance state.
	/// </summary>
	[Serializable]
	public class TokenOwnerData
	{
		public string Id;

		public TokenInstanceData TokenInstanceData = new TokenInstanceData();
	}
}
