// Stand-in for InControl.PlayerAction (InControl input library): a named action with its bindings,
// whose value, pressed and released state InputManager updates once a frame from the bound keys,
// mouse buttons and active-device controls, and which can listen for a new binding. StringLink is
// the game's own addition: the display-name link given to CreatePlayerAction.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace InControl
{
    public class PlayerAction
    {
        private readonly string m_name;
        private readonly object m_stringLink;
        private readonly PlayerActionSet m_owner;
        private readonly List<BindingSource> m_bindings = new List<BindingSource>();
        private readonly ReadOnlyCollection<BindingSource> m_readOnlyBindings;
        private readonly List<BindingSource> m_heldWhenListening = new List<BindingSource>();
        private bool m_isListeningForBinding;
        private bool m_isPressed;
        private bool m_wasPressed;
        private bool m_wasReleased;
        private float m_value;
        private BindingSourceType m_lastInputType = BindingSourceType.None;

        internal PlayerAction(string a_name, object a_stringLink, PlayerActionSet a_owner)
        {
            m_name = a_name;
            m_stringLink = a_stringLink;
            m_owner = a_owner;
            m_readOnlyBindings = new ReadOnlyCollection<BindingSource>(m_bindings);
        }

        public string Name
        {
            get
            {
                return m_name;
            }
        }

        /// <summary>
        /// The game's StringLink given to CreatePlayerAction, or null for the one-argument form.
        /// </summary>
        public object StringLink
        {
            get
            {
                return m_stringLink;
            }
        }

        public ReadOnlyCollection<BindingSource> Bindings
        {
            get
            {
                return m_readOnlyBindings;
            }
        }

        public bool IsListeningForBinding
        {
            get
            {
                return m_isListeningForBinding;
            }
        }

        /// <summary>
        /// Pressed at the last update and not at the one before.
        /// </summary>
        public bool WasPressed
        {
            get
            {
                return m_wasPressed;
            }
        }

        /// <summary>
        /// Released at the last update after being pressed at the one before.
        /// </summary>
        public bool WasReleased
        {
            get
            {
                return m_wasReleased;
            }
        }

        /// <summary>
        /// The largest value of the bindings at the last update, 0 to 1.
        /// </summary>
        public float Value
        {
            get
            {
                return m_value;
            }
        }

        /// <summary>
        /// The kind of binding that last gave this action input; None until one has.
        /// </summary>
        public BindingSourceType LastInputType
        {
            get
            {
                return m_lastInputType;
            }
        }

        public void AddDefaultBinding(Key a_key)
        {
            m_bindings.Add(new KeyBindingSource(new KeyCombo(a_key)));
        }

        public void AddDefaultBinding(Mouse a_control)
        {
            m_bindings.Add(new MouseBindingSource(a_control));
        }

        public void AddDefaultBinding(InputControlType a_control)
        {
            m_bindings.Add(new DeviceBindingSource(a_control));
        }

        public void RemoveFirstBindingOfType(BindingSourceType a_bindingSourceType)
        {
            int index = m_bindings.FindIndex(b => b.BindingSourceType == a_bindingSourceType);
            if (index >= 0)
            {
                m_bindings.RemoveAt(index);
            }
        }

        /// <summary>
        /// From the next update on, the first input pressed that was not already held when this
        /// was called becomes a new binding of this action, as the set's ListenOptions allow, and
        /// listening stops.
        /// </summary>
        public void ListenForBinding()
        {
            m_owner.StopListeningExcept(this);
            m_heldWhenListening.Clear();
            m_heldWhenListening.AddRange(InputManager.GetPressedInputs(m_owner.ListenOptions));
            m_isListeningForBinding = true;
        }

        internal void StopListening()
        {
            m_isListeningForBinding = false;
            m_heldWhenListening.Clear();
        }

        internal void Update()
        {
            if (m_isListeningForBinding)
            {
                Listen();
            }

            float value = 0f;
            BindingSource source = null;
            foreach (BindingSource binding in m_bindings)
            {
                float bindingValue = binding.GetValue();
                if (bindingValue > value)
                {
                    value = bindingValue;
                    source = binding;
                }
            }

            bool pressed = value > 0f;
            m_wasPressed = pressed && !m_isPressed;
            m_wasReleased = !pressed && m_isPressed;
            m_isPressed = pressed;
            m_value = value;
            if (source != null)
            {
                m_lastInputType = source.BindingSourceType;
            }
        }

        private void Listen()
        {
            List<BindingSource> pressed = InputManager.GetPressedInputs(m_owner.ListenOptions);
            // An input held since listening began counts again once it has been let go.
            m_heldWhenListening.RemoveAll(held => !ContainsInput(pressed, held));
            foreach (BindingSource candidate in pressed)
            {
                if (!ContainsInput(m_heldWhenListening, candidate))
                {
                    Bind(candidate);
                    return;
                }
            }
        }

        private void Bind(BindingSource a_binding)
        {
            StopListening();
            if (ContainsInput(m_bindings, a_binding))
            {
                return;
            }
            uint maxPerType = m_owner.ListenOptions.MaxAllowedBindingsPerType;
            if (maxPerType > 0)
            {
                while (m_bindings.FindAll(b => b.BindingSourceType == a_binding.BindingSourceType).Count >= maxPerType)
                {
                    RemoveFirstBindingOfType(a_binding.BindingSourceType);
                }
            }
            m_bindings.Add(a_binding);
        }

        private static bool ContainsInput(List<BindingSource> a_sources, BindingSource a_source)
        {
            foreach (BindingSource source in a_sources)
            {
                if (source.SameInput(a_source))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
