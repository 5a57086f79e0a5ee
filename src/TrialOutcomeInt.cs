using UnityEngine;

using NodeCanvas.Framework;

using ParadoxNotion;
using ParadoxNotion.Serialization;

	// --------------------------------------------------------------------------
	// define trials and associated outcomes

	/// Outcome that takes an int as its input
	public class TrialOutcomeInt : TrialOutcome<int>
	{
	}
