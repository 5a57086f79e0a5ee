/*
 * Passes when the voice system's active trigger equals the configured one, which VoiceTrigger
 * exposes.
 */
using UnityEngine;

//================================================================================

public class ConditionVoiceTrigger : Condition
{
	[SerializeField]
	private Voice.Trigger m_voiceTrigger;

	public Voice.Trigger VoiceTrigger { get { return m_voiceTrigger; } }

	public override bool Check()
	{
		return Voice.Instance.ActiveTrigger == m_voiceTrigger;
	}
}
