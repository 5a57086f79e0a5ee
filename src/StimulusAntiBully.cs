/*
 * Carries the action that raised it, set once in the constructor.
 */
using UnityEngine;

//================================================================================

public class StimulusAntiBully : Stimulus
{
	private Fentera.Action m_action = null;
	
	public StimulusAntiBully(Fentera.Action a_action)
	{
		m_action = a_action;
	}
	
	public Fentera.Action Action { get { return m_action; } }
}
