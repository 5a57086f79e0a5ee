using UnityEngine;

/// <summary>
/// The push a hit gives a body. Pitch, yaw and roll (degrees) turn the hit direction; with
/// Override they alone give the direction. Strength scales the physics impulse and Push is the
/// extra distance a dying body slides.
/// </summary>
[System.Serializable]
public class HitImpulse
{
	[SerializeField] private float m_pitch;
	[SerializeField] private float m_yaw;
	[SerializeField] private float m_roll;
	[SerializeField] private float m_strength = 1.0f;
	[SerializeField] private bool m_override;
	[SerializeField] private float m_push;

	public float Pitch { get { return m_pitch; } }
	public float Yaw { get { return m_yaw; } }
	public float Roll { get { return m_roll; } }
	public float Strength { get { return m_strength; } }
	public bool Override { get { return m_override; } }
	public float Push { get { return m_push; } }
}
