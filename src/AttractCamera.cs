/*
 * Idle orbit camera that sweeps a pivot back and forth in yaw at a random pitch. The pivot turns
 * away from its starting local rotation by the angles in m_current, which SmoothDamp eases toward
 * a random target. When the sweep nears that target, a new target on the opposite side is picked.
 * The child camera sits m_distance behind the pivot; it is disabled and only read through
 * ICameraProperties.
 */
using UnityEngine;


public class AttractCamera : MonoBehaviour, ICameraProperties
{
    [UnityEngine.SerializeField] private Camera m_camera;
    [UnityEngine.SerializeField] private float m_distance = 4f;

    /// <summary>
    /// Range of yaw magnitudes in degrees for a target; the sign alternates from one target to the
    /// next.
    /// </summary>
    [UnityEngine.SerializeField] private Vector2 m_horizontalRange = new Vector2(60f, 75f);
    /// <summary>
    /// Range of pitch targets in degrees.
    /// </summary>
    [UnityEngine.SerializeField] private Vector2 m_verticalRange = new Vector2(10f, 30f);
    /// <summary>
    /// How many degrees short of the yaw target the sweep switches targets, so SmoothDamp never has
    /// to settle fully.
    /// </summary>
    [UnityEngine.SerializeField] private float m_boundary = 10f;
    [UnityEngine.SerializeField] private float m_maxSpeed = 15f;
    [UnityEngine.SerializeField] private float m_smoothTime = 1f;

    [UnityEngine.SerializeField] private GoEaseType m_positionEaseType = GoEaseType.SineInOut;
    [UnityEngine.SerializeField] private GoEaseType m_rotationEaseType = GoEaseType.SineInOut;
    [UnityEngine.SerializeField] private GoEaseType m_fovEaseType = GoEaseType.SineInOut;
    [UnityEngine.SerializeField] private float m_easeDuration = 1f;

    private Quaternion m_referenceRotation;

    /// <summary>
    /// Yaw in x and pitch in y, applied on top of m_referenceRotation; z stays zero.
    /// </summary>
    private Vector3 m_current;
    private Vector3 m_target;
    private Vector3 m_velocity;

    private void Awake()
    {
        m_camera.enabled = false;

        // Captured once, so the sweep stays relative to the pose set in the scene.
        m_referenceRotation = transform.localRotation;

        UpdateCameraTransform();
    }

    private void OnEnable()
    {
        // Each enable starts the sweep toward a fresh target.
        SelectNewTarget();
    }

    private void LateUpdate()
    {
        // Applies the angles from the previous step before advancing them.
        UpdateCameraTransform();

        m_current = Vector3.SmoothDamp(m_current, m_target, ref m_velocity, m_smoothTime, m_maxSpeed);

        // With range 60..75 and boundary 10, a target x of 70 switches once yaw reaches 60, and a
        // target of -70 switches once yaw reaches -60.
        if ((m_target.x > 0f && m_current.x >= m_target.x - m_boundary) || (m_target.x < 0f && m_current.x <= m_target.x + m_boundary))
        {
            SelectNewTarget();
        }
    }

    private void UpdateCameraTransform()
    {
        transform.localRotation = m_referenceRotation * Quaternion.Euler(m_current.y, m_current.x, 0f);
        m_camera.transform.localPosition = new Vector3(0f, 0f, -m_distance);
    }

    private void SelectNewTarget()
    {
        float x = Random.Range(m_horizontalRange.x, m_horizontalRange.y);

        // Flips side relative to the previous target. The zero target before the first pick gives
        // a positive yaw.
        if (m_target.x > 0f)
        {
            x = -x;
        }

        float y = Random.Range(m_verticalRange.x, m_verticalRange.y);

        m_target = new Vector2(x, y);
    }

    #region CameraProperties
    public Vector3 Position
    {
        get
        {
            return m_camera.transform.position;
        }
    }

    public Quaternion Rotation
    {
        get
        {
            return m_camera.transform.rotation;
        }
    }

    public Vector2 Distance
    {
        get
        {
            return new Vector2(m_distance, m_distance);
        }
    }

    public float ListenerDistance
    {
        get
        {
            return 0f;
        }
    }

    public float FOV
    {
        get
        {
            return m_camera.fieldOfView;
        }
    }

    public void Refresh()
    {
        // Snaps back to the reference pose. Target and velocity are kept, so the sweep resumes
        // toward the same target.
        transform.localRotation = m_referenceRotation;
        m_current = Vector3.zero;

        UpdateCameraTransform();
    }

    public GoEaseType PositionEaseType
    {
        get
        {
            return m_positionEaseType;
        }
    }

    public GoEaseType RotationEaseType
    {
        get
        {
            return m_rotationEaseType;
        }
    }

    public GoEaseType FOVEaseType
    {
        get
        {
            return m_fovEaseType;
        }
    }

    public float EaseDuration
    {
        get
        {
            return m_easeDuration;
        }
    }
#endregion
}
