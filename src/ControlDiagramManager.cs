/*
 * Keeps at most one of its control diagrams active, chosen from the input in use. A controller
 * device picks the first diagram in m_controlDiagrams that supports its style, after any override
 * from control settings, or else the fallback diagram. Any other device class picks the
 * keyboard/mouse diagram. The manager reacts both to InControl's active-device change and to
 * Fentera.InputManager's device-class change. Clear, Hide and Highlight pass modifiers on to the
 * controller and keyboard diagrams but not to the fallback.
 */
using Fentera;
using Fentera.Settings;
using InControl;
using System.Collections.Generic;
using UnityEngine;

public class ControlDiagramManager : MonoBehaviour
{
    [SerializeField]
    private ControlDiagram m_kbMouseDiagram;

    [SerializeField]
    private ControlDiagram[] m_controlDiagrams;

    [SerializeField]
    private ControlDiagram m_fallbackDiagram;

    private ControlDiagram m_currentDiagram;

    /// <summary>
    /// Lazily yields each controller diagram and then the keyboard/mouse one; the fallback diagram
    /// is not included.
    /// </summary>
    private IEnumerable<ControlDiagram> Diagrams
    {
        get
        {
            ControlDiagram[] controlDiagrams = m_controlDiagrams;
            for (int i = 0; i < controlDiagrams.Length; i++)
            {
                ControlDiagram controlDiagram = controlDiagrams[i];
                yield return controlDiagram;
            }
            yield return m_kbMouseDiagram;
        }
    }

    private void Awake()
    {
        // Every diagram starts inactive, so after the first selection only m_currentDiagram is
        // shown.
        ControlDiagram[] controlDiagrams = m_controlDiagrams;
        foreach (ControlDiagram controlDiagram in controlDiagrams)
        {
            controlDiagram.gameObject.SetActive(false);
        }
        m_kbMouseDiagram.gameObject.SetActive(false);
        m_fallbackDiagram.gameObject.SetActive(false);
        // Picks a diagram at once from the current active device instead of waiting for a change
        // event.
        InputManagerOnOnActiveDeviceChanged(InControl.InputManager.ActiveDevice);
    }

    private void OnEnable()
    {
        InControl.InputManager.OnActiveDeviceChanged += InputManagerOnOnActiveDeviceChanged;
        // Delegate.Combine appends this handler. OnDisable and OnDestroy both remove it, and
        // removing a handler that is not there leaves the delegate unchanged.
        Fentera.InputManager.OnInputDeviceClassChanged = (Fentera.InputManager.InputDeviceClassDelegate)System.Delegate.Combine(Fentera.InputManager.OnInputDeviceClassChanged, new Fentera.InputManager.InputDeviceClassDelegate(OnInputChanged));
        // Applies the current device class straight away.
        OnInputChanged(Fentera.InputManager.ActiveDeviceClass);
    }

    private void OnDisable()
    {
        InControl.InputManager.OnActiveDeviceChanged -= InputManagerOnOnActiveDeviceChanged;
        Fentera.InputManager.OnInputDeviceClassChanged = (Fentera.InputManager.InputDeviceClassDelegate)System.Delegate.Remove(Fentera.InputManager.OnInputDeviceClassChanged, new Fentera.InputManager.InputDeviceClassDelegate(OnInputChanged));
    }

    private void OnDestroy()
    {
        InControl.InputManager.OnActiveDeviceChanged -= InputManagerOnOnActiveDeviceChanged;
        Fentera.InputManager.OnInputDeviceClassChanged = (Fentera.InputManager.InputDeviceClassDelegate)System.Delegate.Remove(Fentera.InputManager.OnInputDeviceClassChanged, new Fentera.InputManager.InputDeviceClassDelegate(OnInputChanged));
    }

    private void OnInputChanged(InputDeviceClass a_deviceClass)
    {
        // For the controller class the active device's style decides which controller diagram to
        // show.
        if (a_deviceClass == InputDeviceClass.Controller)
        {
            InputManagerOnOnActiveDeviceChanged(InControl.InputManager.ActiveDevice);
        }
        else
        {
            SetControlDiagram(m_kbMouseDiagram);
        }
    }

    private void InputManagerOnOnActiveDeviceChanged(InputDevice a_inputDevice)
    {
        if (a_inputDevice.DeviceClass == InputDeviceClass.Controller)
        {
            if (!SetController(a_inputDevice.DeviceStyle))
            {
                SetControlDiagram(m_fallbackDiagram);
            }
        }
        else
        {
            SetControlDiagram(m_kbMouseDiagram);
        }
    }

    private bool SetController(InputDeviceStyle a_inputDeviceStyle)
    {
        SettingsManager instance = SettingsManager.Instance;
        if (instance != null)
        {
            // The override from control settings, if any, replaces the detected style before
            // matching.
            a_inputDeviceStyle = instance.ControlSettings.GetOverrideInputDeviceStyle(a_inputDeviceStyle);
        }
        ControlDiagram[] controlDiagrams = m_controlDiagrams;
        foreach (ControlDiagram controlDiagram in controlDiagrams)
        {
            // The first supporting diagram in array order wins, so the order matters when style
            // lists overlap.
            if (controlDiagram.Supports(a_inputDeviceStyle))
            {
                SetControlDiagram(controlDiagram);
                return true;
            }
        }
        return false;
    }

    private void SetControlDiagram(ControlDiagram a_newDiagram)
    {
        // If the diagram is unchanged nothing happens, which avoids a disable/enable cycle that
        // would make ControlDiagram refresh again in OnEnable.
        if (!(m_currentDiagram == a_newDiagram))
        {
            if (m_currentDiagram != null)
            {
                m_currentDiagram.gameObject.SetActive(false);
                m_currentDiagram = null;
            }
            m_currentDiagram = a_newDiagram;
            // A null diagram leaves none active.
            if (m_currentDiagram != null)
            {
                m_currentDiagram.gameObject.SetActive(true);
            }
        }
    }

    public void Clear()
    {
        foreach (ControlDiagram controlDiagram in Diagrams)
        {
            controlDiagram.ClearModifiers();
        }
    }

    public void Hide(InputButton a_button)
    {
        foreach (ControlDiagram diagram in Diagrams)
        {
            diagram.AddHidden(a_button);
        }
    }

    public void Highlight(InputButton a_button)
    {
        foreach (ControlDiagram diagram in Diagrams)
        {
            diagram.AddHighlight(a_button);
        }
    }
}
