using UnityEngine;

/// <summary>
/// A fixed view for the card camera: the pose of this object, with an authored field of view,
/// distance range and listener distance.
/// </summary>
public class FixedCamera : MonoBehaviour, ICameraProperties
{
    [SerializeField] private float m_fov = 60f;
    [SerializeField] private Vector2 m_distance = new Vector2(4f, 10f);
    [SerializeField] private float m_listenerDistance = 0.5f;

    [SerializeField] private GoEaseType m_positionEaseType = GoEaseType.SineInOut;
    [SerializeField] private GoEaseType m_rotationEaseType = GoEaseType.SineInOut;
    [SerializeField] private GoEaseType m_fovEaseType = GoEaseType.SineInOut;
    [SerializeField] private float m_easeDuration = 1f;

    private void Awake()
    {
        // Any Camera here only describes the view; the card camera renders it.
        Camera camera = GetComponent<Camera>();
        if (camera != null)
        {
            camera.enabled = false;
        }
    }

    #region CameraProperties
    public Vector3 Position
    {
        get { return transform.position; }
    }

    public Quaternion Rotation
    {
        get { return transform.rotation; }
    }

    public Vector2 Distance
    {
        get { return m_distance; }
    }

    public float ListenerDistance
    {
        get { return m_listenerDistance; }
    }

    public float FOV
    {
        get { return m_fov; }
    }

    public void Refresh()
    {
    }

    public GoEaseType PositionEaseType
    {
        get { return m_positionEaseType; }
    }

    public GoEaseType RotationEaseType
    {
        get { return m_rotationEaseType; }
    }

    public GoEaseType FOVEaseType
    {
        get { return m_fovEaseType; }
    }

    public float EaseDuration
    {
        get { return m_easeDuration; }
    }
    #endregion
}
