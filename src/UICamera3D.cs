using UnityEngine;

/// <summary>
/// Marks the camera that draws the 3D interface, so others can reach it.
/// </summary>
[RequireComponent(typeof(Camera))]
public class UICamera3D : MonoBehaviour
{
    private static UICamera3D m_instance;

    public static UICamera3D Instance
    {
        get { return m_instance; }
    }

    private void Awake()
    {
        m_instance = this;
    }

    private void OnDestroy()
    {
        if (m_instance == this)
            m_instance = null;
    }
}
