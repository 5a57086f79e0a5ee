/*
 * Wraps an event name given at construction, exposed read-only as Event.
 */
using UnityEngine;

//================================================================================

public class StimulusEvent : Stimulus
{
	private string m_event = null;

	public StimulusEvent(string a_event)
	{
		m_event = a_event;
	}
	
	public string Event { get { return m_event; } }
}
