using System;

namespace Fentera.Data
{
	/// <summary>
	/// A voice clip's progress kept in the profile: how many of its lines have been used.
	/// </summary>
	[Serializable]
	public class VoiceClipData
	{
		public string ClipId;

		public int Index;
	}
}
