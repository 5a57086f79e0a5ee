/*
 * Shows which input drives which action, for keyboard/mouse or for a controller depending on the
 * serialized control method. Init runs once from Awake: it collects ControlDiagramElement children
 * and refreshes. After that, re-enabling and any InControl device attach, detach or active-device
 * change while enabled refresh the diagram again. A keyboard refresh shows every element and then
 * dims or hides it using the highlight and hidden lists. A controller refresh hides every element
 * and then shows one for each allowed combat action whose controller binding matches an element's
 * primary or secondary control. ControlDiagramManager fills the lists, which take effect on the
 * next refresh.
 */
using Fentera;
using InControl;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ControlDiagram : MonoBehaviour
{
    [SerializeField]
    private UserInputControl.ControlMethod m_controlMethod;

    [SerializeField]
    private InputDeviceStyle[] m_deviceStyles;

    /// <summary>
    /// Filled once by PopulateControlElements; subclasses may pick a narrower set.
    /// </summary>
    protected ControlDiagramElement[] m_controlElements;

    private bool m_initialised;

    /// <summary>
    /// Both lists hold names as strings. The keyboard path compares them with an
    /// InputControlsButton's Button name, and the controller path with the PlayerAction name.
    /// </summary>
    private List<string> m_highlightedActions = new List<string>();

    private List<string> m_hiddenActions = new List<string>();

    public bool Supports(InputDeviceStyle a_deviceStyle)
    {
        return m_deviceStyles.Contains(a_deviceStyle);
    }

    private void Awake()
    {
        Init();
    }

    private void OnEnable()
    {
        InControl.InputManager.OnDeviceAttached += InputManager_OnActiveDeviceChanged;
        InControl.InputManager.OnDeviceDetached += InputManager_OnActiveDeviceChanged;
        InControl.InputManager.OnActiveDeviceChanged += InputManager_OnActiveDeviceChanged;
        // Awake normally runs first, so this is set by now; refreshing here picks up device
        // changes made while the diagram was disabled.
        if (m_initialised)
        {
            Refresh();
        }
    }

    private void OnDisable()
    {
        InControl.InputManager.OnDeviceAttached -= InputManager_OnActiveDeviceChanged;
        InControl.InputManager.OnDeviceDetached -= InputManager_OnActiveDeviceChanged;
        InControl.InputManager.OnActiveDeviceChanged -= InputManager_OnActiveDeviceChanged;
    }

    private void InputManager_OnActiveDeviceChanged(InputDevice obj)
    {
        Refresh();
    }

    private void Init()
    {
        // The guard keeps the element list from being rebuilt if Init is reached again.
        if (!m_initialised)
        {
            m_initialised = true;
            PopulateControlElements();
            Refresh();
        }
    }

    protected virtual void PopulateControlElements()
    {
        m_controlElements = GetComponentsInChildren<ControlDiagramElement>(true);
    }

    [ContextMenu("Refresh")]
    private void Refresh()
    {
        // Any method other than Controller takes the keyboard path.
        if (m_controlMethod == UserInputControl.ControlMethod.Controller)
        {
            RefreshController();
        }
        else
        {
            RefreshKeyboard();
        }
    }

    private void RefreshKeyboard()
    {
        ControlDiagramElement[] controlElements = m_controlElements;
        foreach (ControlDiagramElement controlDiagramElement in controlElements)
        {
            // Each element is shown first and then possibly dimmed or hidden, so an element hidden
            // by an earlier refresh comes back unless it is still listed.
            controlDiagramElement.Display();
            InputControlsButton componentInChildren = controlDiagramElement.GetComponentInChildren<InputControlsButton>();
            if (componentInChildren != null)
            {
                componentInChildren.UpdateDisplay();
                string item = componentInChildren.Button.ToString();
                // With no highlights every element is at full alpha. With some, listed elements
                // stay at 1 and the rest drop to 0.25; for example, highlights {Jump} leave the
                // Jump element opaque and every other element at quarter alpha.
                if (m_highlightedActions.Count > 0)
                {
                    if (m_highlightedActions.Contains(item))
                    {
                        controlDiagramElement.SetAlpha(1f);
                    }
                    else
                    {
                        controlDiagramElement.SetAlpha(0.25f);
                    }
                }
                else
                {
                    controlDiagramElement.SetAlpha(1f);
                }
                // Hiding is applied after alpha, so an action in both lists ends up hidden.
                if (m_hiddenActions.Count > 0 && m_hiddenActions.Contains(item))
                {
                    controlDiagramElement.Clear();
                }
            }
        }
    }

    protected virtual void RefreshController()
    {
        ControlDiagramElement[] controlElements = m_controlElements;
        foreach (ControlDiagramElement controlDiagramElement in controlElements)
        {
            // Starting with every element hidden means elements with no matching action stay
            // hidden.
            controlDiagramElement.Clear();
        }
        // Without Fentera.InputManager the diagram stays empty.
        if (!(Fentera.InputManager.Instance != null))
        {
            return;
        }
        // Only combat actions are considered, and each is filtered by
        // PauseMenuControlRebind.IsAllowedAction for this control method.
        List<PlayerAction> list = Fentera.InputManager.Instance.CombatActionSet.Actions.ToList();
        foreach (PlayerAction item in list)
        {
            if (!PauseMenuControlRebind.IsAllowedAction(item.Name, m_controlMethod))
            {
                continue;
            }
            UIInputBinding.Binding controllerBinding = UIManager.Instance.GetControllerBinding(item);
            if (controllerBinding == null)
            {
                continue;
            }
            // A primary-control match is preferred, and secondary controls are searched only if
            // there is none; in both searches the first element in child order wins.
            ControlDiagramElement controlDiagramElement = m_controlElements.FirstOrDefault((ControlDiagramElement c) => c.ControlType == controllerBinding.InputControlType);
            if (controlDiagramElement == null)
            {
                controlDiagramElement = m_controlElements.FirstOrDefault((ControlDiagramElement c) => c.SecondaryControls.Contains(controllerBinding.InputControlType));
            }
            if (controlDiagramElement != null)
            {
                // If two actions map to the same element, the later action overwrites the label
                // and alpha.
                controlDiagramElement.Refresh(item);
                if (m_highlightedActions.Count > 0)
                {
                    if (m_highlightedActions.Contains(item.Name))
                    {
                        controlDiagramElement.SetAlpha(1f);
                    }
                    else
                    {
                        controlDiagramElement.SetAlpha(0.25f);
                    }
                }
                else
                {
                    controlDiagramElement.SetAlpha(1f);
                }
                if (m_hiddenActions.Count > 0 && m_hiddenActions.Contains(item.Name))
                {
                    controlDiagramElement.Clear();
                }
            }
        }
    }

    public void ClearModifiers()
    {
        m_highlightedActions.Clear();
        m_hiddenActions.Clear();
    }

    public void AddHighlight(InputButton a_button)
    {
        // Duplicates may be added; they change nothing because the lists are only checked with
        // Contains.
        m_highlightedActions.Add(a_button.ToString());
    }

    public void AddHidden(InputButton a_button)
    {
        m_hiddenActions.Add(a_button.ToString());
    }
}
