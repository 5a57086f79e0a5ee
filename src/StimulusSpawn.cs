/*
 * Carries an optional spawn destination transform; calling the constructor without an argument
 * leaves it null.
 */
using UnityEngine;

//================================================================================

public class StimulusSpawn : Stimulus
{
	private Transform m_destination = null;
	
	public StimulusSpawn(Transform a_destination = null)
	{
		m_destination = a_destination;
	}
	
	public Transform Destination { get { return m_destination; } }
}
