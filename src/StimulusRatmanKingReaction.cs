/*
 * Carries the ActionTeleportRatmanKing action it reacts to, fixed in the constructor and exposed
 * as Action.
 */
using UnityEngine;

//================================================================================

public class StimulusRatmanKingReaction : Stimulus
{
	private ActionTeleportRatmanKing m_action = null;

	public StimulusRatmanKingReaction(ActionTeleportRatmanKing a_action)
	{
		m_action = a_action;
	}
	
	public ActionTeleportRatmanKing Action { get { return m_action; } }
}
