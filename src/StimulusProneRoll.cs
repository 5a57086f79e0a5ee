/*
 * Carries the attacking Targetable, set once in the constructor.
 */
using UnityEngine;

//================================================================================

public class StimulusProneRoll : Stimulus
{
	private Targetable m_attacker = null;
	
	public StimulusProneRoll(Targetable a_attacker)
	{
		m_attacker = a_attacker;
	}
	
	public Targetable Attacker { get { return m_attacker; } }
}
