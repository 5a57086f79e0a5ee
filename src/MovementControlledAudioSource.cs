/*
 * Scales an AudioSource's volume and pitch by how fast the object moves or turns. Each frame it
 * measures speed since the previous frame, maps that speed linearly from the min–max speed range
 * onto volume and pitch multipliers, and eases the source toward its starting volume and pitch
 * times those multipliers.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MovementControlledAudioSource : MonoBehaviour
{
    public enum Mode
    {
        Position,
        Rotation
    }

    [SerializeField]
    private Mode m_mode;

    [SerializeField]
    private float m_minSpeed;
    [SerializeField]
    private float m_maxSpeed = 1.0f;
    [SerializeField]
    private float m_minVolumeScalar = 1.0f;
    [SerializeField]
    private float m_maxVolumeScalar = 1.0f;
    [SerializeField]
    private float m_minPitchScalar = 1.0f;
    [SerializeField]
    private float m_maxPitchScalar = 1.0f;

    [SerializeField, Range(0.0f, 10.0f)]
    private float m_blendRate = 10.0f;

    private float m_deltaPosition;
    private float m_deltaRotation;
    
    private Vector3 m_previousPosition;
    private Vector3 m_previousEulerRotation;

    private AudioSource m_source;
    /// <summary>
    /// Volume and pitch captured in Awake are the bases the multipliers apply to, so later outside
    /// changes to the source get pulled back toward them.
    /// </summary>
    private float m_initialVolume;
    private float m_initialPitch;

    private void Awake()
    {
        m_previousPosition = transform.position;
        m_previousEulerRotation = transform.eulerAngles;

        m_source = GetComponent<AudioSource>();
        m_initialVolume = m_source.volume;
        m_initialPitch = m_source.pitch;
    }

	private void Update ()
    {
        float factor = 0.0f;
        float volumeScalar = 0.0f;
        float pitchScalar = 0.0f;

        if (m_mode == Mode.Position)
        {
            m_deltaPosition = (transform.position - m_previousPosition).magnitude / Time.deltaTime;
            // Mathf.Lerp clamps factor to 0..1, so speeds outside the range use the end scalars;
            // for example, with min 0, max 2 and speed 1, factor is 0.5 and each scalar lands
            // halfway between its min and max.
            factor = (m_deltaPosition - m_minSpeed) / (m_maxSpeed - m_minSpeed);
            volumeScalar = Mathf.Lerp(m_minVolumeScalar, m_maxVolumeScalar, factor);
            pitchScalar = Mathf.Lerp(m_minPitchScalar, m_maxPitchScalar, factor);
        }
        else
        {
            Vector3 euler = transform.eulerAngles;
            // DeltaAngle gives each axis's shortest signed change, so a wrap from 359 to 1 degree
            // counts as 2 degrees, not 358.
            m_deltaRotation = new Vector3(
                Mathf.DeltaAngle(m_previousEulerRotation.x, euler.x),
                Mathf.DeltaAngle(m_previousEulerRotation.y, euler.y),
                Mathf.DeltaAngle(m_previousEulerRotation.z, euler.z)).magnitude / Time.deltaTime;
            factor = (m_deltaRotation - m_minSpeed) / (m_maxSpeed - m_minSpeed);
            volumeScalar = Mathf.Lerp(m_minVolumeScalar, m_maxVolumeScalar, factor);
            pitchScalar = Mathf.Lerp(m_minPitchScalar, m_maxPitchScalar, factor);
        }

        // MoveTowards limits the change to m_blendRate units per second; at 10 and 60 fps that is
        // about 0.17 per frame.
        m_source.volume = Mathf.MoveTowards(m_source.volume, m_initialVolume * volumeScalar, m_blendRate * Time.deltaTime);
        m_source.pitch = Mathf.MoveTowards(m_source.pitch, m_initialPitch * pitchScalar, m_blendRate * Time.deltaTime);

        // Stored after use so the next frame measures only that frame's motion.
        m_previousPosition = transform.position;
        m_previousEulerRotation = transform.eulerAngles;
	}
}
