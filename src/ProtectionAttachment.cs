using UnityEngine;

/// <summary>
/// A protective attachment on a model. Its state is captured by the StimulusProtection it posts.
/// </summary>
public class ProtectionAttachment : MonoBehaviour
{
	public enum State
	{
		None,
	}

	private State m_currentState = State.None;

	public State CurrentState { get { return m_currentState; } }
}
