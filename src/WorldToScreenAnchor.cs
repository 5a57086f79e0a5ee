using UnityEngine;

/// <summary>
/// Keeps a piece of interface over an object of the 3D world: each frame the target's place on
/// the world camera's screen is turned back into the interface camera's space.
/// </summary>
public class WorldToScreenAnchor : MonoBehaviour
{
    [SerializeField] private Vector3 m_screenOffset = Vector3.zero;

    private Camera m_worldCamera;
    private GameObject m_target;

    public void Set(Camera a_worldCamera, GameObject a_target)
    {
        m_worldCamera = a_worldCamera;
        m_target = a_target;
        UpdatePosition();
    }

    private void LateUpdate()
    {
        UpdatePosition();
    }

    private void UpdatePosition()
    {
        Camera uiCamera = UICamera.mainCamera;
        if (m_worldCamera == null || m_target == null || uiCamera == null)
            return;

        Vector3 screen = m_worldCamera.WorldToScreenPoint(m_target.transform.position) + m_screenOffset;
        screen.z = 0f;
        transform.position = uiCamera.ScreenToWorldPoint(screen);
    }
}
