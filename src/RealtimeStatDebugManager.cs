/*
 * Counts particle systems, lights, cloth and rigid bodies in the loaded scenes every frame and
 * draws the figures, with their peaks, as an on-screen overlay. Update refreshes the current
 * counts and raises each peak when it is exceeded. OnGUI reads those fields and tints a line with
 * a flashing colour when its count passes a fixed limit. The object survives scene loads and
 * exposes itself through a static property, which is cleared when it is destroyed.
 */
using UnityEngine;

public class RealtimeStatDebugManager : MonoBehaviour
{
    public static RealtimeStatDebugManager Instance { get; private set; }

    int m_totalParticleSystems;
    int m_totalParticlesSimulating;
    int m_totalParticleAllocated;

    /// <summary>
    /// Peaks only ever rise in UpdateStats; OnDisable zeroes some of them.
    /// </summary>
    int m_maxTotalParticleSystems;
    int m_maxTotalParticlesSimulating;
    int m_maxTotalParticleAllocated;

    int m_totalLights;
    int m_totalShadowCastingLights;

    int m_maxTotalLights;
    int m_maxTotalShadowCastingLights;

    int m_totalCloth;
    int m_maxTotalCloth;

    int m_rigidBodies;
    int m_rigidBodiesWithNegativeScale;

    int m_maxRigidBodies;
    int m_maxRigidBodiesWithNegativeScale;

    void Awake()
    {
        // Keeps the overlay and its peaks across scene changes.
        DontDestroyOnLoad(this);

        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    void Update()
    {
        UpdateStats();
    }

    /// <summary>
    /// Zeroes the particle counts and peaks, the current light counts, and the cloth count and
    /// peak. The light and rigid body peaks are left as they are.
    /// </summary>
    void OnDisable()
    {
        m_totalParticleSystems = 0;
        m_totalParticlesSimulating = 0;
        m_totalParticleAllocated = 0;
        m_maxTotalParticleSystems = 0;
        m_maxTotalParticlesSimulating = 0;
        m_maxTotalParticleAllocated = 0;
        m_totalLights = 0;
        m_totalShadowCastingLights = 0;
        m_totalCloth = 0;
        m_maxTotalCloth = 0;
    }

    private void OnGUI()
    {
        Color originalColor = GUI.color;
        // The absolute sine and cosine of the same angle cannot both be zero, so the vector is
        // never zero before Normalize. The result is a unit-length RGB colour that keeps cycling
        // with unscaled time, even while the game is paused.
        Vector3 c = new Vector3(Mathf.Abs(Mathf.Sin(Time.unscaledTime * 5f)), Mathf.Abs(Mathf.Cos(Time.unscaledTime * 5f)), Mathf.Abs(Mathf.Sin(Time.unscaledTime * 30.4f))); c.Normalize();
        Color warningColor = new Color(c.x, c.y, c.z, 1);

        // TOTAL PARTICLE SYSTEMS
        GUI.color = m_totalParticleSystems <= 150 ? originalColor : warningColor;
        // Each line switches to the warning colour only above its limit: more than 150 systems,
        // 1500 live particles, 10000 allocated particles, 30 lights, one shadow-casting light, or
        // 10 cloth components.
        GUILayout.Label("Particle systems: " + m_totalParticleSystems + "   max: " + m_maxTotalParticleSystems);

        // TOTAL PARTICLES SIMULATING
        GUI.color = m_totalParticlesSimulating <= 1500 ? originalColor : warningColor;
        GUILayout.Label("Particles simulating: " + m_totalParticlesSimulating + "   max: " + m_maxTotalParticlesSimulating);

        // TOTAL PARTICLES ALLOCATED
        GUI.color = m_totalParticleAllocated <= 10000 ? originalColor : warningColor;
        GUILayout.Label("Particles allocated: " + m_totalParticleAllocated + "   max: " + m_maxTotalParticleAllocated);

        GUILayout.Space(20);

        // TOTAL LIGHTS
        GUI.color = m_totalLights <= 30 ? originalColor : warningColor;
        GUILayout.Label("Lights: " + m_totalLights + "   max: " + m_maxTotalLights);

        // TOTAL SHADOW CASTING LIGHTS
        GUI.color = m_totalShadowCastingLights <= 1 ? originalColor : warningColor;
        GUILayout.Label("Shadow Casting Lights: " + m_totalShadowCastingLights + "   max: " + m_maxTotalShadowCastingLights);

        GUILayout.Space(20);

        // TOTAL CLOTH
        GUI.color = m_totalCloth <= 10 ? originalColor : warningColor;
        GUILayout.Label("Cloth: " + m_totalCloth + "   max: " + m_maxTotalCloth);

        // The rigid body lines have no limit and are always drawn in white.
        GUI.color = Color.white;

        // TOTAL RIGID BODIES
        GUILayout.Label("Rigid Bodies: " + m_rigidBodies + "   max: " + m_maxRigidBodies);

        // TOTAL RIGID BODIES WITH NEGATIVE SCALE
        GUILayout.Label("Rigid Bodies With Negative Scale: " + m_rigidBodiesWithNegativeScale + "   max: " + m_maxRigidBodiesWithNegativeScale);
    }

    /// <summary>
    /// Runs a FindObjectsOfType search per type every frame, so the figures cover only active
    /// objects in the current frame.
    /// </summary>
    void UpdateStats()
    {
        // PARTICLE SYSTEMS
        ParticleSystem[] particleSystems = FindObjectsOfType(typeof(ParticleSystem)) as ParticleSystem[];
        // Every particle system found is counted, whether or not it is emitting.
        m_totalParticleSystems = particleSystems.Length;
        m_totalParticlesSimulating = 0;
        m_totalParticleAllocated = 0;

        for (int i = 0; i < particleSystems.Length; ++i)
        {
            m_totalParticlesSimulating += particleSystems[i].particleCount;
            // Allocation sums each system's maxParticles capacity. A system with 0 live particles
            // and a cap of 1000 adds 1000 here but 0 to the simulating count.
            m_totalParticleAllocated += particleSystems[i].main.maxParticles;
        }

        if (m_totalParticleSystems > m_maxTotalParticleSystems)
            m_maxTotalParticleSystems = m_totalParticleSystems;

        if (m_totalParticlesSimulating > m_maxTotalParticlesSimulating)
            m_maxTotalParticlesSimulating = m_totalParticlesSimulating;

        if (m_totalParticleAllocated > m_maxTotalParticleAllocated)
            m_maxTotalParticleAllocated = m_totalParticleAllocated;

        // LIGHTS
        Light[] lights = FindObjectsOfType(typeof(Light)) as Light[];

        m_totalLights = 0;

        for (int i = 0; i < lights.Length; ++i)
        {
            // Disabled Light components are skipped.
            if (lights[i].enabled)
                m_totalLights += 1;
        }

        // SHADOW CASTING LIGHTS
        m_totalShadowCastingLights = 0;

        for (int i = 0; i < lights.Length; ++i)
        {
            // Any shadow type other than None counts, so hard and soft shadows both qualify.
            if (lights[i].enabled && lights[i].shadows != LightShadows.None)
                m_totalShadowCastingLights += 1;
        }

        if (m_totalLights > m_maxTotalLights)
            m_maxTotalLights = m_totalLights;

        if (m_totalShadowCastingLights > m_maxTotalShadowCastingLights)
            m_maxTotalShadowCastingLights = m_totalShadowCastingLights;

        // CLOTH
        Cloth[] cloth = FindObjectsOfType(typeof(Cloth)) as Cloth[];

        m_totalCloth = 0;

        for (int i = 0; i < cloth.Length; ++i)
        {
            if (cloth[i].enabled)
                m_totalCloth += 1;
        }

        if (m_totalCloth > m_maxTotalCloth)
            m_maxTotalCloth = m_totalCloth;

        // RIGID BODIES
        Rigidbody[] rigidBodies = FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];
        m_rigidBodies = rigidBodies.Length;
        m_rigidBodiesWithNegativeScale = 0;

        // RIGID BODIES WITH NEGATIVE SCALE
        for (int i = 0; i < rigidBodies.Length; ++i)
        {
            // A negative axis in either world or local scale counts. For example, a child with
            // local scale (1,1,1) under a parent with x scale -1 has a lossy x of -1 and is
            // counted. Each body counts once, however many of its axes are negative.
            if (    rigidBodies[i].transform.lossyScale.x < 0 ||
                    rigidBodies[i].transform.lossyScale.y < 0 ||
                    rigidBodies[i].transform.lossyScale.z < 0 ||
                    rigidBodies[i].transform.localScale.x < 0 ||
                    rigidBodies[i].transform.localScale.y < 0 ||
                    rigidBodies[i].transform.localScale.z < 0)
            {
                m_rigidBodiesWithNegativeScale += 1;
            }
        }

        if (m_rigidBodies > m_maxRigidBodies)
            m_maxRigidBodies = m_rigidBodies;

        if (m_rigidBodiesWithNegativeScale > m_maxRigidBodiesWithNegativeScale)
            m_maxRigidBodiesWithNegativeScale = m_rigidBodiesWithNegativeScale;
    }
}
