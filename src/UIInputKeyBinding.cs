using System;
using UnityEngine;

/// <summary>
/// The icons of the keyboard keys: for each key, the sprite and text that show it.
/// </summary>
public class UIInputKeyBinding : MonoBehaviour
{
    /// <summary>
    /// The drawing of one key.
    /// </summary>
    [Serializable]
    public class KeyBinding
    {
        public InControl.Key Key;
        public UIInputBinding.BindingData Data;
    }

    [SerializeField] private KeyBinding[] m_bindings = new KeyBinding[0];

    /// <summary>
    /// The drawing of the key, or null when it has none.
    /// </summary>
    public KeyBinding GetBinding(InControl.Key a_key)
    {
        foreach (KeyBinding binding in m_bindings)
        {
            if (binding.Key == a_key)
                return binding;
        }
        return null;
    }
}
