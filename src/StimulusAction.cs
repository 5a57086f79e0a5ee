/*
 * Records an action together with the ActionEvent that happened on it; both are fixed at
 * construction and read-only afterwards.
 */
using UnityEngine;

//================================================================================

public class StimulusAction : Stimulus
{
	private Fentera.Action m_action = null;
	private ActionEvent m_event = ActionEvent.None;
	
	public StimulusAction(Fentera.Action a_action, ActionEvent a_event)
	{
		m_action = a_action;
		m_event = a_event;
	}

	public Fentera.Action Action { get { return m_action; } }
	public ActionEvent Event { get { return m_event; } }
}
