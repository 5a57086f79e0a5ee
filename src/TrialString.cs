/*
 * Trial with a string output; its outcomes must be TrialOutcomeString.
 */
using System;

public class TrialString : Trial<string>
{
	//------------------------------------------------------------------
	// public methods

	public override Type OutcomeType
	{
		get { return typeof(TrialOutcomeString); }
	}
}
