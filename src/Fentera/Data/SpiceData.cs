using System;

namespace Fentera.Data
{
	/// <summary>
	/// Saved state of a spice on a map slot. The local rotation is kept as raw quaternion
	/// components.
	/// </summary>
	[Serializable]
	public class SpiceData
	{
		public string Id;

		public string InstanceId;

		public float LocalRotX;

		public float LocalRotY;

		public float LocalRotZ;

		public float LocalRotW = 1f;

		/// <summary>
		/// Written only when the spice's rarity differs from its default; -1 means no override.
		/// </summary>
		public int OverrideRarity = -1;

		public int HideCounter;

		public string BlackboardData;
	}
}
