/*
 * Turns the shared InputManager's state into UI events each frame. Update asks GetDirection for a
 * throttled direction snapped to one axis and raises OnNavigate for it. It then forwards the
 * Scroll float to OnScroll and walks every InputButton, raising OnNavigate, OnInputButton and
 * OnInputHold. Each press or repeat it reports is handed to InputManager.Instance.ButtonConsumer
 * together with this object. The static DisableCursor flag and the device class change event both
 * feed UpdateCursorState, which decides cursor visibility and lock mode. Update needs
 * InputManager.Instance to exist, because only GetDirection checks it for null.
 */
using UnityEngine;
using InControl;
using Fentera;
using Fentera.Settings;
using InputManager = Fentera.InputManager;

public class UIInputManager : MonoBehaviour
{
    public delegate void InputButtonDelegate(InputButton a_inputButton);
    public delegate void ScrollDelegate(float a_delta);

    /// <summary>
    /// Assigned in Awake, so a UIInputManager that wakes later replaces the earlier one.
    /// </summary>
    private static UIInputManager m_instance;
    private static bool m_disableCursor;

    /// <summary>
    /// Window in seconds after a press during which GetButtonDown reports the button; unlike the
    /// timings below it is not readonly.
    /// </summary>
    private static float m_buttonPressTime = 0.5f;
    
    /// <summary>
    /// Minimum absolute value of the larger Move axis for GetDirection to count the stick as
    /// pointing somewhere.
    /// </summary>
    private static readonly float m_directionThreshold = 0.25f;
    /// <summary>
    /// The first repeat of a stick direction or held button waits m_initialRepeatDelay, and later
    /// ones wait m_repeatDelay (seconds).
    /// </summary>
    private static readonly float m_repeatDelay = 0.15f;
    private static readonly float m_initialRepeatDelay = 0.3f;
    
    /// <summary>
    /// Repeat throttle state for GetDirection: the earliest time the same direction may fire again,
    /// the frame it last fired on, and the last snapped direction recorded.
    /// </summary>
    private float m_nextDirectionEvent = 0.0f;
    private int m_lastFrame = -1;
    private Vector2 m_lastDirectionValue = Vector2.zero;

    public static InputButtonDelegate OnInputButton;
    public static InputButtonDelegate OnInputHold;
    public static InputButtonDelegate OnNavigate;
    public static ScrollDelegate OnScroll;
	
    public static UIInputManager Instance
    {
        get { return m_instance; }
    }
    
    public static bool DisableCursor
    {
        get { return m_disableCursor; }
        set
        {
            m_disableCursor = value;
            // Setting the flag applies the cursor state at once instead of waiting for a device
            // change.
            UpdateCursorState();
        }
    }
    
    void Awake()
    {
		m_instance = this;
		
        // Cursor visibility follows the active device class, so switching between controller and
        // mouse refreshes it.
        InputManager.OnInputDeviceClassChanged += OnInputDeviceClassChanged;
	}

    void OnDestroy()
    {
        InputManager.OnInputDeviceClassChanged -= OnInputDeviceClassChanged;
	}
    
    void Update()
    {
        // ButtonConsumer.Process gets this object before any of this frame's queries; the lookups
        // below then pass this object to ButtonConsumer for each press or repeat they report.
        InputManager.Instance.ButtonConsumer.Process(this);
        
        InputButton navigatedButton = InputButton.Count;
        
        // GetDirection snaps to a single axis, so at most one of the X and Y branches fires in a
        // frame. When neither fires, navigatedButton stays Count, which the loop never reaches, so
        // no button is skipped.
        Vector2 direction = GetDirection(false);
        float dirY = direction.y;
        if(dirY != 0.0f)
        {
            navigatedButton = dirY > 0.0f ? InputButton.Up : InputButton.Down;
            
            if(OnNavigate != null)
            {
                OnNavigate(navigatedButton);
            }
        }
        
        float dirX = direction.x;
        if(dirX != 0.0f)
        {
            navigatedButton = dirX > 0.0f ? InputButton.Right : InputButton.Left;
            
            if(OnNavigate != null)
            {
                OnNavigate(navigatedButton);
            }
        }
               
        float scroll = InputManager.Instance.GetFloat(InputFloat.Scroll);
        if(scroll != 0.0f)
        {
            if(OnScroll != null)
            {
                OnScroll(scroll);
            }
        }
        
        // The button the stick already navigated to is skipped, and its press consumed, so the
        // same direction does not reach OnNavigate twice for one press.
        for(int i = 0; i < (int)InputButton.Count; i++)
        {
            InputButton inputButton = (InputButton)i;
            if(navigatedButton == inputButton)
            {
                InputManager.Instance.ButtonConsumer.SetObjectToConsumeButtonPress(inputButton, this);
                continue;
            }
            
            // A directional button raises OnNavigate before OnInputButton, so listeners receive
            // both events for one press.
            if(GetButtonDown(inputButton))
            {
                if(inputButton == InputButton.Up || inputButton == InputButton.Down ||
                    inputButton == InputButton.Left || inputButton == InputButton.Right)
                {
                    if(OnNavigate != null)
                    {
                        OnNavigate(inputButton);
                    }
                }
                
                if(OnInputButton != null)
                {
                    OnInputButton(inputButton);
                }
            }
            
            if(GetButtonRepeat(inputButton))
            {
                if(OnInputHold != null)
                {
                    OnInputHold(inputButton);
                }
            }
        }
    }
    
    /// <summary>
    /// True when GetTimeSinceButtonPressed reports at most m_buttonPressTime (0.5 s); only then is
    /// the press handed to ButtonConsumer.
    /// </summary>
    private bool GetButtonDown(InputButton a_inputButton)
    {
        var inputManager = InputManager.Instance;
        bool buttonDown = inputManager.GetTimeSinceButtonPressed(a_inputButton) <= m_buttonPressTime;
        if(buttonDown == true)
        {
            inputManager.ButtonConsumer.SetObjectToConsumeButtonPress(a_inputButton, this);
        }
        return buttonDown;
    }
    
    private bool GetButtonRepeat(InputButton a_inputButton)
    {
        var inputManager = InputManager.Instance;
        float timeSinceButtonUp = inputManager.GetTimeSinceButtonUp(a_inputButton);
        float heldTime = inputManager.GetHeldTime(a_inputButton);
        // Repeats once the button has been held for m_initialRepeatDelay, or already after
        // m_repeatDelay if it had been up for at least m_initialRepeatDelay. Example: up 1 s then
        // held 0.2 s gives true (0.2 ≥ 0.15); up 0.1 s then held 0.2 s gives false until the hold
        // reaches 0.3 s.
        bool buttonRepeat = (timeSinceButtonUp >= m_initialRepeatDelay && heldTime >= m_repeatDelay) || (heldTime >= m_initialRepeatDelay);
        if(buttonRepeat == true)
        {
            inputManager.ButtonConsumer.SetObjectToConsumeButtonRepeat(a_inputButton, this);
        }
        return buttonRepeat;
    }
    
    /// <summary>
    /// Returns the Move axis snapped to a single unit axis, or zero. With a_ignoreRepeat false it
    /// throttles repeats of the same direction and updates the schedule; with true it skips both
    /// but still records the value, which later throttled calls compare against.
    /// </summary>
    public Vector2 GetDirection(bool a_ignoreRepeat = false)
    {
        var inputManager = InputManager.Instance;
        if(inputManager == null)
        {
            return Vector2.zero;
        }
        
        float time = RealTime.time;
        Vector2 lastAxis = inputManager.GetLastAxis(InputAxis.Move);
        float lastXY = Mathf.Max(Mathf.Abs(lastAxis.x), Mathf.Abs(lastAxis.y));
        bool lastMove = lastXY >= m_directionThreshold;
        // The delay depends on whether GetLastAxis was already past the threshold. Pushing the
        // stick from rest at t=0 fires and schedules 0.3; once held, each further fire uses 0.15,
        // so fires fall at 0, 0.3, 0.45, 0.6.
        float delay = lastMove == false ? m_initialRepeatDelay : m_repeatDelay;
        
        Vector2 dir = inputManager.GetAxis(InputAxis.Move);
        
        //FILTER MINOR AXIS OUT
        float absX = Mathf.Abs(dir.x);
        float absY = Mathf.Abs(dir.y);
        float absXY = Mathf.Max(absX, absY);
        bool move = absXY >= m_directionThreshold;
        if(move == true)
        {
            // Only the strictly larger axis survives, and only above the threshold; an exact
            // diagonal such as (0.5, 0.5) counts as movement but snaps to (0, 0).
            if(absX > absY && absX > m_directionThreshold)
            {
                dir.x = Mathf.Sign(dir.x);
            }
            else
            {
                dir.x = 0;
            }
        
            if(absY > absX && absY > m_directionThreshold)
            {
                dir.y = Mathf.Sign(dir.y);
            }
            else
            {
                dir.y = 0;
            }

            int frame = Time.frameCount;
            
            if(m_lastDirectionValue == dir && a_ignoreRepeat == false)
            {
                // A repeated direction is suppressed until the scheduled time and also on the
                // frame right after its last fire, so throttled calls cannot report it on two
                // consecutive frames.
                if(m_nextDirectionEvent > time || frame <= m_lastFrame + 1)
                {
                    return Vector2.zero;
                }
            }

            if(a_ignoreRepeat == false)
            {
                m_nextDirectionEvent = time + delay;
                m_lastFrame = Time.frameCount;
            }
            m_lastDirectionValue = dir;
        }
        else //IF NOT MOVE CHECK
        {
            if(a_ignoreRepeat == false)
            {
                // Dropping below the threshold clears the wait, so the next push fires
                // immediately.
                m_nextDirectionEvent = time;
                m_lastFrame = Time.frameCount;
            }

            m_lastDirectionValue = Vector2.zero; 
        }
        
        return m_lastDirectionValue;
    }
    
    private static void UpdateCursorState()
    {
        bool visible = true;
        // The cursor is hidden when DisableCursor is set or a controller is the active device
        // class.
        if(DisableCursor == true)
        {
            visible = false;
        }
        else if(InputManager.ActiveDeviceClass == InputDeviceClass.Controller)
        {
            visible = false;
        }
        
        Cursor.visible = visible;
		// With a SettingsManager, a visible cursor follows ConfineCursorToWindow; a hidden cursor
		// is confined whether or not settings exist.
		if(SettingsManager.Instance)
		{
			if(visible == true)
			{
				Cursor.lockState = SettingsManager.Instance.ControlSettings.ConfineCursorToWindow ? CursorLockMode.Confined : CursorLockMode.None;
			}
			else
			{
				Cursor.lockState = CursorLockMode.Confined;
			}
		}
		else
		{
			Cursor.lockState = visible ? CursorLockMode.None : CursorLockMode.Confined;
		}
    }

    private void OnInputDeviceClassChanged(InputDeviceClass a_deviceClass)
    {
        UpdateCursorState();
    }
}
