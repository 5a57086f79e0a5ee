using Fentera;
using UnityEngine;

/// <summary>
/// A fixed view that, while movement is enabled, slides over the table with the move input,
/// keeping its rotation and its height. EnableMovement first centres it on a point.
/// </summary>
public class FixedMovementCamera : MonoBehaviour, ICameraProperties
{
    [SerializeField] private float m_fov = 60f;
    [SerializeField] private Vector2 m_distance = new Vector2(4f, 10f);
    [SerializeField] private float m_listenerDistance = 0.5f;
    [SerializeField] private float m_moveSpeed = 5f;
    [SerializeField] private float m_maxOffset = 10f;

    [SerializeField] private GoEaseType m_positionEaseType = GoEaseType.SineInOut;
    [SerializeField] private GoEaseType m_rotationEaseType = GoEaseType.SineInOut;
    [SerializeField] private GoEaseType m_fovEaseType = GoEaseType.SineInOut;
    [SerializeField] private float m_easeDuration = 1f;

    private Vector3 m_startPosition;
    private Vector3 m_centre;
    private bool m_moving;

    private void Awake()
    {
        m_startPosition = transform.position;

        Camera camera = GetComponent<Camera>();
        if (camera != null)
        {
            camera.enabled = false;
        }
    }

    /// <summary>
    /// Centres the view on the point (where the start view's line of sight meets the point's
    /// height) and lets the move input slide it from there.
    /// </summary>
    public void EnableMovement(Vector3 a_centre)
    {
        Vector3 forward = transform.forward;
        Vector3 lookOffset = Vector3.zero;
        if (Mathf.Abs(forward.y) > 0.0001f)
        {
            // The start view looks at its line of sight's crossing of the point's height.
            float along = (a_centre.y - m_startPosition.y) / forward.y;
            lookOffset = forward * along;
        }

        m_centre = a_centre - lookOffset;
        m_centre.y = m_startPosition.y;
        transform.position = m_centre;
        m_moving = true;
    }

    public void DisableMovement()
    {
        m_moving = false;
    }

    public void ResetToStart()
    {
        m_moving = false;
        transform.position = m_startPosition;
    }

    private void Update()
    {
        if (!m_moving || Fentera.InputManager.Instance == null)
        {
            return;
        }

        Vector2 axis = Fentera.InputManager.Instance.GetAxis(InputAxis.Move);
        // The input moves the view across the table in the camera's own horizontal frame.
        Vector3 right = transform.right;
        right.y = 0f;
        Vector3 up = transform.forward;
        up.y = 0f;
        Vector3 move = (right.normalized * axis.x + up.normalized * axis.y) * m_moveSpeed * Time.unscaledDeltaTime;

        Vector3 position = transform.position + move;
        Vector3 offset = position - m_centre;
        offset.y = 0f;
        if (offset.magnitude > m_maxOffset)
        {
            position = m_centre + offset.normalized * m_maxOffset;
            position.y = m_startPosition.y;
        }
        transform.position = position;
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
