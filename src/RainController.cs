/*
 * Varies a rain particle system over time with Perlin noise. The emission rate drifts between its
 * min and max. A horizontal X/Z force changes in strength between m_minForce and m_maxForce, and
 * in direction through a slow full-circle drift plus a fast wobble. Each noise stream samples a
 * different Y row so the streams move independently.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class RainController : MonoBehaviour {

    [SerializeField]
    private int m_minForce = default;

    [SerializeField]
    private int m_maxForce = 15;

    [SerializeField]
    [Range(0.0f, 1.0f)]
    private float m_chaos = 0.25f;

    [SerializeField]
    private float m_forceChangeRate = 0.25f;

    [SerializeField]
    private float m_macroDirectionChangeRate = 0.05f;

    [SerializeField]
    private float m_microDirectionChangeRate = 10.0f;

    [SerializeField]
    private int m_minEmission = 500;

    [SerializeField]
    private int m_maxEmission = 1500;

    [SerializeField]
    private float m_emissionChangeRate = 0.25f;

    private ParticleSystem m_particleSystem;

    private float m_directionDegrees = 45.0f;

    void Awake() {
        m_particleSystem = GetComponent<ParticleSystem>();

        ParticleSystem.MainModule mainModule = m_particleSystem.main;
        // Caps the particle count at peak emission times lifetime, for example 1500 per second × 2
        // s = 3000. Only the constant lifetime value is read.
        int maxParticleCount = (int)(m_maxEmission * mainModule.startLifetime.constant);
        mainModule.maxParticles = maxParticleCount;
    }

    void Update() {
        ParticleSystem.EmissionModule emission = m_particleSystem.emission;
        emission.rateOverTime = Mathf.Lerp(m_minEmission, m_maxEmission, Mathf.Clamp01(Mathf.PerlinNoise(Time.time * m_emissionChangeRate, 0)));

        m_directionDegrees = Mathf.Lerp(0, 360.0f, Mathf.PerlinNoise(Time.time * m_macroDirectionChangeRate, 1000));
        // The fast wobble adds up to 15 degrees on top of the drift, so the sum can pass 360 and
        // is wrapped back below.
        m_directionDegrees += Mathf.PerlinNoise(Time.time * m_microDirectionChangeRate, 1000) * 15.0f;
        if (m_directionDegrees > 360.0f) {
            m_directionDegrees -= 360.0f;
        }
        if (m_directionDegrees < 0.0f) {
            m_directionDegrees += 360.0f;
        }

        // An angle of 0 gives (0, -1), toward -Z, and 90 gives (1, 0), toward +X. The vector's Y
        // feeds the Z force.
        Vector2 directionVector = new Vector2(Mathf.Sin(m_directionDegrees * Mathf.Deg2Rad), -Mathf.Cos(m_directionDegrees * Mathf.Deg2Rad));
        directionVector.Normalize();

        ParticleSystem.ForceOverLifetimeModule forceOverLifetime = m_particleSystem.forceOverLifetime;

        ParticleSystem.MinMaxCurve forceX = forceOverLifetime.x;
        ParticleSystem.MinMaxCurve forceZ = forceOverLifetime.z;
        float force = Mathf.Lerp(m_minForce, m_maxForce, Mathf.Clamp01(Mathf.PerlinNoise(Time.time * m_forceChangeRate, 100)));

        forceX.constantMin = directionVector.x * force;
        // m_chaos widens the random range from the wind value toward its opposite. At 0 the force
        // is fixed, and at 1 it spans +force to -force. For example, an X min of -6 with chaos
        // 0.25 gives a max of -3.
        forceX.constantMax = Mathf.Lerp(forceX.constantMin, -forceX.constantMin, m_chaos);
        // Modules and curves are structs, so the edited copy must be assigned back for the change
        // to take effect.
        forceOverLifetime.x = forceX;

        forceZ.constantMin = directionVector.y * force;
        forceZ.constantMax = Mathf.Lerp(forceZ.constantMin, -forceZ.constantMin, m_chaos);
        forceOverLifetime.z = forceZ;
    }
}
