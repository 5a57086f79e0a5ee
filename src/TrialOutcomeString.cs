using UnityEngine;

using NodeCanvas.Framework;

using ParadoxNotion;
using ParadoxNotion.Serialization;

	// --------------------------------------------------------------------------
	// define trials and associated outcomes

	/// Outcome that takes a string as its input
	public class TrialOutcomeString : TrialOutcome<string>
	{		
	}
