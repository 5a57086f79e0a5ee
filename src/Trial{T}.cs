/*
 * Typed trial that stores an output of type T. It copies the output into the Input of a matching
 * TrialOutcome<T>; other outcomes are left unchanged.
 */
using System;

using UnityEngine;

public abstract class Trial<T> : Trial
{
	private T m_output;

	protected Trial() {}

	public override Type OutputType
	{
		get { return typeof(T); }
	}

	public T Output
	{
		get { return m_output; }
		set { m_output = value; }
	}

	protected override void ApplyOutcomeInput( TrialOutcome a_outcome )
	{
		var typedOutcome = a_outcome as TrialOutcome<T>;

		if ( typedOutcome != null )
		{
			typedOutcome.Input = Output;
		}
	}
}
