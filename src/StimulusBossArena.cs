/*
 * Holds no data beyond its type and the base priority.
 */
using UnityEngine;

//================================================================================

public class StimulusBossArena : Stimulus
{
	public StimulusBossArena()
	{
	}
}
