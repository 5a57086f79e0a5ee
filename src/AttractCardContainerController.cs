using Fentera.Particles.Forces;
using UnityEngine;

/// <summary>
/// The attract screen's ring of challenge cards, which pulses with the dealer's animation: a speed
/// pulse spins the ring faster for a moment, a size pulse swells it.
/// </summary>
public class AttractCardContainerController : CardParticleContainerController
{
    [SerializeField]
    private CardParticleOrbitForce m_orbitForce;

    [SerializeField]
    private float m_pulseSpeedFactor = 3f;

    [SerializeField]
    private float m_pulseSizeFactor = 1.25f;

    [SerializeField]
    private float m_pulseDuration = 1f;

    private float m_speed;
    private float m_radius;

    protected override void Awake()
    {
        base.Awake();
        m_speed = m_orbitForce.Speed;
        m_radius = m_orbitForce.Radius;
    }

    public override void PulseSpeed()
    {
        CardParticleOrbitForce.TweenProperty(m_orbitForce, CardParticleOrbitForce.OrbitProperty.Speed, m_speed * m_pulseSpeedFactor, m_speed, m_pulseDuration, GoEaseType.QuadOut);
    }

    public override void PulseSize()
    {
        CardParticleOrbitForce.TweenProperty(m_orbitForce, CardParticleOrbitForce.OrbitProperty.Radius, m_radius * m_pulseSizeFactor, m_radius, m_pulseDuration, GoEaseType.QuadOut);
    }
}
