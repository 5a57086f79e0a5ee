using System;

/// <summary>
/// Trial with an int output; its outcomes must be TrialOutcomeInt.
/// </summary>
public class TrialInt : Trial<int>
{
	//------------------------------------------------------------------
	// public methods

	public override Type OutcomeType
	{
		get { return typeof(TrialOutcomeInt); }
	}
}
