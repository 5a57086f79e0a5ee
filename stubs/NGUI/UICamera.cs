// Stand-in for UICamera (NGUI): the UI's event camera. It gives the Camera on its GameObject, the
// main UI camera (the Camera of the first UICamera that was enabled and still is; camera depth
// is not compared), and raises onScreenResize when the screen's size changes between frames.
// Input is not processed.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public delegate void OnScreenResize();

    /// <summary>
    /// Raised once when the screen's width or height differs from the last frame's.
    /// </summary>
    public static OnScreenResize onScreenResize;

    private static readonly List<UICamera> s_enabled = new List<UICamera>();
    private static bool s_screenSizeKnown;
    private static int s_screenWidth;
    private static int s_screenHeight;

    private Camera m_camera;

    public Camera cachedCamera
    {
        get
        {
            if (m_camera == null)
            {
                m_camera = GetComponent<Camera>();
            }
            return m_camera;
        }
    }

    public static Camera mainCamera
    {
        get
        {
            UICamera main = EventHandler;
            return main != null ? main.cachedCamera : null;
        }
    }

    /// <summary>
    /// The first UICamera still enabled, of those enabled in turn.
    /// </summary>
    private static UICamera EventHandler
    {
        get
        {
            for (int i = 0; i < s_enabled.Count; i++)
            {
                if (s_enabled[i] != null)
                {
                    return s_enabled[i];
                }
            }
            return null;
        }
    }

    protected virtual void OnEnable()
    {
        s_enabled.Add(this);
    }

    protected virtual void OnDisable()
    {
        s_enabled.Remove(this);
    }

    protected virtual void Update()
    {
        // One camera checks the screen for all of them.
        if (EventHandler != this)
        {
            return;
        }

        int width = Screen.width;
        int height = Screen.height;
        bool resized = s_screenSizeKnown && (width != s_screenWidth || height != s_screenHeight);
        s_screenSizeKnown = true;
        s_screenWidth = width;
        s_screenHeight = height;

        if (resized && onScreenResize != null)
        {
            onScreenResize();
        }
    }
}
