/*
 * Holds a protection attachment and a snapshot of its state taken at construction; CapturedState
 * keeps that value after the attachment's state changes. The constructor reads a_attachment, so it
 * must be non-null.
 */
using UnityEngine;

//================================================================================

public class StimulusProtection : Stimulus
{
	private ProtectionAttachment m_attachment = null;
	private ProtectionAttachment.State m_capturedState = ProtectionAttachment.State.None;
	
	public StimulusProtection(ProtectionAttachment a_attachment)
	{
		m_attachment = a_attachment;
		m_capturedState = a_attachment.CurrentState;
	}

	public ProtectionAttachment Attachment { get { return m_attachment; } }
	public ProtectionAttachment.State CapturedState { get { return m_capturedState; } }
}
