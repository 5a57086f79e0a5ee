// Stand-in for UICamera (NGUI): the UI's event camera. It gives the Camera on its GameObject, the
// main UI camera (the Camera of the first UICamera that was enabled and still is; camera depth
// is not compared), and raises onScreenResize when the screen's size changes between frames.
// Input goes to the hovered object as NGUI sends it: the OnKey message with Return or Escape in
// the frame the key is pressed (Input.GetKeyDown), and OnClick when the mouse button is released
// on the object it was pressed on. Nothing is under a mouse pointer here: the hovered object is
// the one the game hovers through hoveredObject.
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

    private static GameObject s_pressedObject;

    private Camera m_camera;

    /// <summary>
    /// The object under the mouse, or the one the controller's navigation has selected.
    /// </summary>
    public static GameObject hoveredObject { get; set; }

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

        ProcessInput();
    }

    private static void ProcessInput()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            s_pressedObject = hoveredObject;
        }
        if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            GameObject pressed = s_pressedObject;
            s_pressedObject = null;
            if (pressed != null && pressed == hoveredObject)
            {
                Notify(pressed, "OnClick", null);
            }
        }
        if (Input.GetKeyDown(KeyCode.Return))
        {
            Notify(hoveredObject, "OnKey", KeyCode.Return);
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Notify(hoveredObject, "OnKey", KeyCode.Escape);
        }
    }

    private static void Notify(GameObject a_target, string a_message, object a_value)
    {
        if (a_target != null)
        {
            a_target.SendMessage(a_message, a_value, SendMessageOptions.DontRequireReceiver);
        }
    }
}
