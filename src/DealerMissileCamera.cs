/*
 * Acts as an ICameraProperties source backed by a Camera component whose rendering is switched off
 * at Start. Its pose and field of view can then be blended to by CardCamera without drawing
 * anything. Each LateUpdate it measures its distance to the player.
 */
using UnityEngine;

public class DealerMissileCamera : MonoBehaviour, ICameraProperties
{
    [SerializeField] private Camera m_camera = null;
    private float m_distance = 0f;

    [SerializeField] private GoEaseType m_positionEaseType = GoEaseType.SineInOut;
    [SerializeField] private GoEaseType m_rotationEaseType = GoEaseType.SineInOut;
    [SerializeField] private GoEaseType m_fovEaseType = GoEaseType.SineInOut;
    [SerializeField] private float m_easeDuration = 1.0f;

    private void Start()
    {
        m_camera.enabled = false;        
    }

    private void LateUpdate()
    {
        UpdateCameraTransform();
    }

    /// <summary>
    /// When there is no PlayerController, m_distance keeps its last value, which is 0 until a
    /// player has been seen.
    /// </summary>
    private void UpdateCameraTransform()
    {
        if (PlayerController.Instance == null) return;    
        m_distance = Vector3.Distance(m_camera.transform.position, PlayerController.Instance.transform.position);
    }

    public Vector3 WorldToViewportPoint(Vector3 a_worldPoint)
    {
        return m_camera.WorldToViewportPoint(a_worldPoint);
    }

    public Vector3 Position { get { return m_camera.transform.position; } }
    public Quaternion Rotation { get { return m_camera.transform.rotation; } }
    /// <summary>
    /// The same measured distance is reported on both axes.
    /// </summary>
    public Vector2 Distance { get { return new Vector2(m_distance, m_distance); } }
    public float ListenerDistance { get { return 0.0f; } }
    public float FOV { get { return m_camera.fieldOfView; } }
    public void Refresh() { }

    public GoEaseType PositionEaseType { get { return m_positionEaseType; } }
    public GoEaseType RotationEaseType { get { return m_rotationEaseType; } }
    public GoEaseType FOVEaseType { get { return m_fovEaseType; } }
    public float EaseDuration { get { return m_easeDuration; } }
}
