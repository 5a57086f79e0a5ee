/*
 * Holds no data; its priority is the base value plus 50, so 100 with the default base.
 */
using UnityEngine;

//================================================================================

public class StimulusDeath : Stimulus
{
	public StimulusDeath()
	{
	}

	public override int Priority { get { return base.Priority + 50; } }
}
