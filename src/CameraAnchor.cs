/*
 * Pins this object to a point on a camera's screen at a fixed depth and matches the camera's
 * rotation. It re-places the object on enable, when the offset changes, and when UICamera reports
 * a screen resize.
 */
using UnityEngine;

public class CameraAnchor : MonoBehaviour
{
    [UnityEngine.SerializeField] private Camera m_camera;
    [UnityEngine.SerializeField] private Vector2 m_relativeOffset;
    [UnityEngine.SerializeField] private Vector2 m_pixelOffset;
    [UnityEngine.SerializeField] private float m_depth;
    [UnityEngine.SerializeField] private bool m_screenSafe;

    public Camera TargetCamera
    {
        get { return m_camera; }
        set { m_camera = value; }
    }

    void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, so the handler stays registered while the
        // object is disabled.
        UICamera.onScreenResize += ScreenSizeChanged;
    }

    void OnDestroy()
    {
        UICamera.onScreenResize -= ScreenSizeChanged;
    }

	void OnEnable()
    {
        UpdatePosition();
    }

    public void SetRelativeOffset(Vector2 a_offset)
    {
        m_relativeOffset = a_offset;

        UpdatePosition();
    }

    public void UpdatePosition()
    {
        if (m_camera == null)
            return;

        m_camera.ResetAspect();

        float depth = m_depth;

        Rect pixelRect = m_camera.pixelRect;

        if (m_screenSafe)
        {
            // Shrinks the rect by the global screen-safe fraction, half on each side. At 1920 px
            // wide with 0.1, 192 px are removed, x starts at 96 and the width becomes 1728.
            float screenSafeXOffsetPixles = UIAnchor.GlobalScreenSafeOffset * pixelRect.width;
            float screenSafeYOffsetPixels = UIAnchor.GlobalScreenSafeOffset * m_camera.pixelRect.height;

            pixelRect.x += screenSafeXOffsetPixles * 0.5f;
            pixelRect.y += screenSafeYOffsetPixels * 0.5f;
            pixelRect.width -= screenSafeXOffsetPixles;
            pixelRect.height -= screenSafeYOffsetPixels;
        }

        // The relative offset is a fraction of the rect, and the pixel offset is added on top;
        // (0.5, 0.5) with no pixel offset lands at the rect's centre.
        float x = pixelRect.x + m_pixelOffset.x + (pixelRect.width * m_relativeOffset.x);
        float y = pixelRect.y + m_pixelOffset.y + (pixelRect.height * m_relativeOffset.y);

        // z is the distance in world units in front of the camera.
        Vector3 targetPosition = m_camera.ScreenToWorldPoint(new Vector3(x, y, depth));

        transform.position = targetPosition;
        transform.rotation = m_camera.transform.rotation;
    }

    private void ScreenSizeChanged()
    {
        if (m_camera != null)
        {
            UpdatePosition();
        }
    }
}
