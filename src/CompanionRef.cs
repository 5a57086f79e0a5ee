using UnityEngine;

/// <summary>
/// Sits beside the AIRef of a companion: which companion it is and the cooldown of its ability,
/// in seconds.
/// </summary>
public class CompanionRef : MonoBehaviour
{
	[SerializeField] private CompanionType m_companionType;
	[SerializeField] private float m_cooldown;

	public CompanionType CompanionType { get { return m_companionType; } }
	public float Cooldown { get { return m_cooldown; } }
}
