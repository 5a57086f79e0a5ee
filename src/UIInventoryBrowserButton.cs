/*
 * A paging button with a numeric counter. Show enables its collider and plays its show transition,
 * and Hide disables the collider so the hidden button cannot be hit. Its sibling components are
 * fetched in Awake, and the RequireComponent attributes guarantee they are present.
 */
using UnityEngine;

[RequireComponent(typeof(UISelectable))]
[RequireComponent(typeof(Transition))]
[RequireComponent(typeof(Collider))]
public class UIInventoryBrowserButton : MonoBehaviour
{
    #region Inspector Interface

    [SerializeField]
    private UILabel m_label;

    #endregion

    #region Members

    private UISelectable m_selectable;
    private Transition m_transition;
    private Collider m_collider;

    #endregion

    #region Public Properties

    public UISelectable Selectable
    {
        get { return m_selectable; }
    }

    public int Counter
    {
        // This property is write-only: setting it just writes the number into the label text.
        set
        {
            m_label.text = value.ToString();
        }
    }

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        m_selectable = GetComponent<UISelectable>();
        m_transition = GetComponent<Transition>();
        m_collider = GetComponent<Collider>();
    }

    #endregion

    #region Public Methods

    public void Show()
    {
        m_collider.enabled = true;
        m_transition.SetAutoShow();
    }

    public void Hide()
    {
        m_collider.enabled = false;
        m_transition.SetAutoHide(false);
    }

    #endregion
}
