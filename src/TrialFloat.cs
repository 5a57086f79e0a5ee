/*
 * Trial with a float output; its outcomes must be TrialOutcomeFloat.
 */
using System;

public class TrialFloat : Trial<float>
{
	//------------------------------------------------------------------
	// public methods

	public override Type OutcomeType
	{
		get { return typeof(TrialOutcomeFloat); }
	}
}
