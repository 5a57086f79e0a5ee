using System;
using System.Collections.Generic;

namespace Fentera.Data
{
	/// <summary>
	/// Saved state of an objective channel: its current index and each objective's state
	/// (ObjectiveChannel.Objective.StateType as an int).
	/// </summary>
	[Serializable]
	public class ObjectiveChannelData
	{
		public int Index = -1;

		public List<int> ObjectiveStates = new List<int>();
	}
}
