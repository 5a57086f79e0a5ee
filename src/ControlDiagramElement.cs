/*
 * Represents one slot of a control diagram, tied to a primary InControl control and optional
 * secondary ones. Display and Clear show or hide its GameObject. Refresh also stores the action
 * and sets the label from the action's string link. SetAlpha fades the element, and ControlDiagram
 * decides which of these to call.
 */
using InControl;
using UnityEngine;

public class ControlDiagramElement : MonoBehaviour
{
    public enum ElementMode
    {
        Controller,
        KeyboardMouse
    }

    [SerializeField]
    private ElementMode m_mode;

    [SerializeField]
    private InputControlType m_control;

    [SerializeField]
    private InputControlType[] m_secondaryControls;

    [SerializeField]
    private UILabel m_buttonLabel;

    [SerializeField]
    private UIWidget[] m_extraAlphaSprites;

    private PlayerAction m_currentAction;

    public ElementMode Mode
    {
        get
        {
            return m_mode;
        }
    }

    public InputControlType ControlType
    {
        get
        {
            return m_control;
        }
    }

    public InputControlType[] SecondaryControls
    {
        get
        {
            return m_secondaryControls;
        }
    }

    public string CurrentActionName
    {
        get
        {
            // Empty until Refresh has stored an action.
            return (m_currentAction == null) ? string.Empty : m_currentAction.Name;
        }
    }

    public virtual void Clear()
    {
        base.gameObject.SetActive(false);
    }

    public virtual void Display()
    {
        base.gameObject.SetActive(true);
    }

    public virtual void Refresh(PlayerAction a_action)
    {
        m_currentAction = a_action;
        m_buttonLabel.SetText(a_action.StringLink);
        base.gameObject.SetActive(true);
    }

    public void SetAlpha(float a_alpha)
    {
        // Without includeInactive, GetComponentsInChildren skips inactive children; every widget
        // in m_extraAlphaSprites gets the same alpha whether or not it is among them.
        UIWidget[] componentsInChildren = GetComponentsInChildren<UIWidget>();
        foreach (UIWidget uIWidget in componentsInChildren)
        {
            uIWidget.alpha = a_alpha;
        }
        UIWidget[] extraAlphaSprites = m_extraAlphaSprites;
        foreach (UIWidget uIWidget2 in extraAlphaSprites)
        {
            uIWidget2.alpha = a_alpha;
        }
    }
}
