using System;
using UnityEngine;

/// <summary>
/// The icons of one kind of input (controller controls, mouse buttons): for each control, the
/// sprite and text that show it.
/// </summary>
public class UIInputBinding : MonoBehaviour
{
    /// <summary>
    /// How one input is drawn: a sprite, with a text on it when the sprite is generic.
    /// </summary>
    [Serializable]
    public class BindingData
    {
        public string SpriteName;
        public string Text;

        public BindingData(string a_spriteName, string a_text)
        {
            SpriteName = a_spriteName;
            Text = a_text;
        }
    }

    /// <summary>
    /// The drawing of one controller control.
    /// </summary>
    [Serializable]
    public class Binding
    {
        public InControl.InputControlType InputControlType;
        public BindingData Data;
    }

    [SerializeField] private Binding[] m_bindings = new Binding[0];

    public Binding[] Bindings
    {
        get { return m_bindings; }
    }
}
