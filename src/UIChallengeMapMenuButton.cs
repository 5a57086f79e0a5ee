/*
 * Shows one entry in the section grid. Set copies the section's title, subheading and sprite, sets
 * the transition to hide, and hooks the selectable's hover and select events. Selection is
 * reported up through OnSelected; the menu then calls Select or Deselect, and Hover keeps the
 * transition shown while the button is selected.
 */
using UnityEngine;

public class UIChallengeMapMenuButton : MonoBehaviour
{
    [SerializeField]
    private UILabel m_titleLabel;

    [SerializeField]
    private UILabel m_subheadingLabel;

    [SerializeField]
    private UISprite m_sprite;

    [SerializeField]
    private GameObject[] m_newContentAlerts;

    private UIChallengeMapSection m_section;

    private bool m_selected;

    public UIChallengeMapSection Section
    {
        get { return m_section; }
    }

    public bool IsSelected
    {
        get { return m_selected; }
    }

    public UISelectable Selectable
    {
        // Looked up on every access; Set subscribes to two events on this same component.
        get { return GetComponent<UISelectable>(); }
    }

    public event System.Action<UIChallengeMapMenuButton> OnSelected;


    /// <summary>
    /// Toggles every alert object together; a null array is skipped.
    /// </summary>
    public void HasNewContent(bool a_hasNewContent)
    {
        if (m_newContentAlerts != null)
        {
            foreach (GameObject obj in m_newContentAlerts)
            {
                obj.gameObject.SetActive(a_hasNewContent);
            }
        }
    }

    public void Set(UIChallengeMapSection a_section)
    {
        m_section = a_section;

        UIUtils.SetLabelText(m_titleLabel, a_section.Title);
        UIUtils.SetLabelText(m_subheadingLabel, a_section.Subheading);

        m_sprite.spriteName = a_section.DisplaySprite;

        GetComponent<Transition>().SetAutoHide(true);

        Selectable.OnHoverEvent += OnButtonHover;
        Selectable.OnSelectEvent += OnButtonSelect;
    }

    private void OnButtonSelect(UISelectable a_selectable)
    {
        if (OnSelected != null)
        {
            OnSelected(this);
        }
    }

    /// <summary>
    /// With a controller, hovering counts as selecting, so moving focus switches sections; with
    /// other devices it only changes the visual hover.
    /// </summary>
    private void OnButtonHover(UISelectable a_selectable, bool a_isOver)
    {
        if (Fentera.InputManager.ActiveDeviceClass == InControl.InputDeviceClass.Controller)
        {
            OnButtonSelect(a_selectable);
        }
        else
        {
            Hover(a_isOver);
        }
    }

    public void Select()
    {
        m_selected = true;
        Hover(true);

        // Hide any new content alerts.
        HasNewContent(false);
    }

    public void Deselect()
    {
        m_selected = false;
        Hover(false);
    }

    /// <summary>
    /// Hover(false) is ignored while selected, so the pointer leaving a selected button keeps it
    /// shown; Deselect clears the flag first so its own Hover(false) does hide it.
    /// </summary>
    public void Hover(bool a_hover)
    {
        if (a_hover)
        {
            GetComponent<Transition>().SetAutoShow();
        }
        else if (!m_selected)
        {
            GetComponent<Transition>().SetAutoHide(false);
        }
    }
}
