/*
 * Authored camera pose that the player camera can blend to, with a near/far distance range and a
 * listener distance. Each LateUpdate moves the object onto the player camera's position while
 * keeping its own rotation, so only its orientation is authored here. The Camera component is
 * disabled in Start. Its field of view is used only when m_useFOV is set; otherwise FOV reports
 * 60.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraDefinition : MonoBehaviour, ICameraProperties
{
    [UnityEngine.SerializeField] private bool m_useFOV;
    /// <summary>
    /// x is the near distance and y the far one; the gizmo draws a sphere at each along the line
    /// from the parent.
    /// </summary>
    [UnityEngine.SerializeField] private Vector2 m_distance = new Vector2(4f, 10f);
    [UnityEngine.SerializeField] private float m_listenerDistance = 0.5f;

    [UnityEngine.SerializeField] private GoEaseType m_positionEaseType = GoEaseType.SineInOut;
    [UnityEngine.SerializeField] private GoEaseType m_rotationEaseType = GoEaseType.SineInOut;
    [UnityEngine.SerializeField] private GoEaseType m_fovEaseType = GoEaseType.SineInOut;
    [UnityEngine.SerializeField] private float m_easeDuration = 1f;

    private void Awake()
    {
    }

    private void Start()
    {
        GetComponent<Camera>().enabled = false;
    }

    private void LateUpdate()
    {
        UpdateCameraTransform();
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.matrix = Matrix4x4.identity;
        Gizmos.color = Color.yellow;

        Vector3 parentPosition = Vector3.zero;

        if (transform.parent != null)
        {
            parentPosition = transform.parent.position;
        }

        // Direction from the parent to this object. If the two coincide the direction is zero, and
        // both spheres draw at the parent.
        Vector3 direction = (transform.position - parentPosition).normalized;

        Gizmos.DrawSphere(parentPosition + (direction * m_distance.x), 0.2f);
        Gizmos.DrawSphere(parentPosition + (direction * m_distance.y), 0.2f);

        Gizmos.DrawLine(parentPosition, parentPosition + (direction * m_distance.y));
    }

    private void UpdateCameraTransform()
    {
        // Skipped when no player camera exists, so the object keeps its last position.
        if (Fentera.Cameras.PlayerCamera.Instance != null)
        {
            transform.position = Fentera.Cameras.PlayerCamera.Instance.transform.position;
        }
    }

#region CameraProperties
    public Vector3 Position
    {
        get
        {
            return transform.position;
        }
    }

    public Quaternion Rotation
    {
        get
        {
            return transform.rotation;
        }
    }

    public Vector2 Distance
    {
        get
        {
            return m_distance;
        }
    }

    public float ListenerDistance
    {
        get
        {
            return m_listenerDistance;
        }
    }

    public float FOV
    {
        get
        {
            if (m_useFOV)
            {
                return GetComponent<Camera>().fieldOfView;
            }

            return 60f;
        }
    }

    public void Refresh()
    {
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
