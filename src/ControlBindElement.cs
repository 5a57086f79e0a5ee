/*
 * Shows one player action as a row with two binding fields: index 0 is for keyboard/mouse, meaning
 * any non-device binding, and index 1 is for controller, meaning device bindings. Setting
 * PlayerAction fills the labels. Selecting a field starts a coroutine that removes that field's
 * binding type from the action, makes InControl listen for a new binding, waits until listening
 * ends, re-reads the binding and calls OnBind. Invalid recolours the buttons, and
 * SelectOnUp/SelectOnDown link each field to the matching field of a neighbouring row.
 */
using Fentera.Data;
using Fentera.Settings;
using InControl;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ControlBindElement : MonoBehaviour
{
    [SerializeField]
    private UILabel m_actionLabel;

    /// <summary>
    /// Needs at least two entries, because Awake, the PlayerAction setter and WaitForBinding use
    /// index 0 as keyboard/mouse and index 1 as controller; Invalid and the navigation setters walk
    /// the whole array.
    /// </summary>
    [SerializeField]
    private BindingField[] m_bindingFields;

    [SerializeField]
    private Color m_invalidColour;

    private PlayerAction m_playerAction;

    private OnBindHandler m_onBind;

    private bool m_invalid;

    public delegate void OnBindHandler();

    [Serializable]
    public class BindingField
    {
        [SerializeField]
        private UILabel m_label;

        [SerializeField]
        private BindingSource m_bindingSource;

        public UISelectable Selectable;

        public UIButton Button;

        [HideInInspector]
        public Color DefaultColour;

        public BindingSource BindingSource
        {
            get
            {
                return m_bindingSource;
            }
            // The setter keeps the label in step with the source: a null source gives an empty
            // label, otherwise the label shows the source's Name.
            set
            {
                m_bindingSource = value;
                m_label.text = ((m_bindingSource != null) ? m_bindingSource.Name : string.Empty);
            }
        }
    }

    public BindingField[] BindingFields
    {
        get
        {
            return m_bindingFields;
        }
    }

    public OnBindHandler OnBind
    {
        get
        {
            return m_onBind;
        }
        set
        {
            m_onBind = value;
        }
    }

    public PlayerAction PlayerAction
    {
        get
        {
            return m_playerAction;
        }
        set
        {
            m_playerAction = value;
            m_actionLabel.text = m_playerAction.Name;
            // Each field takes the first binding that passes its filter, and either result can be
            // null, which blanks that field's label.
            m_bindingFields[0].BindingSource = m_playerAction.Bindings.FirstOrDefault((BindingSource b) => b.BindingSourceType != BindingSourceType.DeviceBindingSource);
            m_bindingFields[1].BindingSource = m_playerAction.Bindings.FirstOrDefault((BindingSource b) => b.BindingSourceType == BindingSourceType.DeviceBindingSource);
        }
    }

    public bool Invalid
    {
        get
        {
            return m_invalid;
        }
        set
        {
            m_invalid = value;
            for (int i = 0; i < m_bindingFields.Length; i++)
            {
                BindingField bindingField = m_bindingFields[i];
                // DefaultColour is captured in Awake, so setting Invalid back to false restores
                // the colour the button had in the inspector.
                bindingField.Button.defaultColor = (m_invalid ? m_invalidColour : bindingField.DefaultColour);
                bindingField.Button.UpdateColor(true);
            }
        }
    }

    public ControlBindElement SelectOnUp
    {
        set
        {
            for (int i = 0; i < m_bindingFields.Length; i++)
            {
                // Field i links to field i of the other row, so value must not be null and must
                // have at least as many fields as this row.
                m_bindingFields[i].Selectable.selectOnUp = value.BindingFields[i].Selectable;
            }
        }
    }

    public ControlBindElement SelectOnDown
    {
        set
        {
            for (int i = 0; i < m_bindingFields.Length; i++)
            {
                m_bindingFields[i].Selectable.selectOnDown = value.BindingFields[i].Selectable;
            }
        }
    }

    private void Awake()
    {
        // Each lambda captures its own local field. m_playerAction is read when the field is
        // selected, not when Awake runs, so an action assigned later is still the one rebound.
        BindingField keyboardMouse = m_bindingFields[0];
        keyboardMouse.Selectable.SelectAction = delegate
        {
            OnFieldSelected(keyboardMouse, m_playerAction);
        };
        keyboardMouse.Selectable.CancelAction = delegate
        {
            OnBack();
        };
        // Records the inspector colour before Invalid can overwrite defaultColor.
        keyboardMouse.DefaultColour = keyboardMouse.Button.defaultColor;
        BindingField controller = m_bindingFields[1];
        controller.Selectable.SelectAction = delegate
        {
            OnFieldSelected(controller, m_playerAction);
        };
        controller.Selectable.CancelAction = delegate
        {
            OnBack();
        };
        controller.DefaultColour = controller.Button.defaultColor;
    }

    private void OnFieldSelected(BindingField a_bindingField, PlayerAction a_playerAction)
    {
        StartCoroutine(WaitForBinding(a_bindingField, a_playerAction));
    }

    private void OnBack()
    {
        // Cancel is handed to the ControlsScreen found by searching up from this row's parent
        // transform.
        ControlsScreen parentMenu = base.transform.parent.GetParent<ControlsScreen>();
        parentMenu.OnBack();
    }

    private IEnumerator WaitForBinding(BindingField a_bindingField, PlayerAction a_playerAction)
    {
        // Clears the action's first binding of the same source type before listening; a field with
        // no binding skips the removal.
        if (a_bindingField.BindingSource != null)
        {
            a_playerAction.RemoveFirstBindingOfType(a_bindingField.BindingSource.BindingSourceType);
        }
        // Reassigning the same value runs the setter again, which rewrites the label from the
        // source the field still holds.
        a_bindingField.BindingSource = a_bindingField.BindingSource;
        a_playerAction.ListenForBinding();
        // Tints the button cyan over 0.15 seconds as a cue that input is awaited.
        TweenColor.Begin(a_bindingField.Button.tweenTarget, 0.15f, Color.cyan);
        // Yields one frame at a time until InControl stops listening.
        while (a_playerAction.IsListeningForBinding)
        {
            yield return null;
        }
        // Uses the same filters as the PlayerAction setter, so the field shows whatever binding
        // the action now has, or a blank label if none was added.
        a_bindingField.BindingSource = (a_bindingField == m_bindingFields[1]) ? a_playerAction.Bindings.FirstOrDefault((BindingSource b) => b.BindingSourceType == BindingSourceType.DeviceBindingSource) : a_playerAction.Bindings.FirstOrDefault((BindingSource b) => b.BindingSourceType != BindingSourceType.DeviceBindingSource);
        // OnBind fires after every listen, whether or not a new binding was captured.
        if (m_onBind != null)
        {
            m_onBind();
        }
    }
}
