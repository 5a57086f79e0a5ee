using UnityEngine;

using NodeCanvas.Framework;

using ParadoxNotion;
using ParadoxNotion.Serialization;

	// --------------------------------------------------------------------------
	// define trials and associated outcomes

	/// Outcome that takes a float as its input
	public class TrialOutcomeFloat : TrialOutcome<float>
	{
	}
